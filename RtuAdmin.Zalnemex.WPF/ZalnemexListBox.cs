using System.Windows.Controls;

namespace RtuAdmin.Zalnemex.WPF
{
    /// <summary>
    /// The list box of the product's WPF views; several items can be selected.
    /// </summary>
    public class ZalnemexListBox : ListBox
    {
        public ZalnemexListBox()
        {
            SelectionMode = SelectionMode.Extended;
        }
    }
}
