using System.Windows.Controls;

namespace RtuAdmin.Zalnemex.WPF
{
    /// <summary>
    /// The button of the product's WPF views.
    /// </summary>
    public class ZalnemexButton : Button
    {
    }
}
