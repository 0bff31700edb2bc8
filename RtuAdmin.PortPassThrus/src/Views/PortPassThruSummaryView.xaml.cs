namespace RtuAdmin.PortPassThrus.Views
{
    using System.Windows.Controls;

    /// <summary>
    ///     Interaction logic for PortPassThruSummaryPanelView.xaml
    /// </summary>
    public partial class PortPassThruSummaryView : UserControl
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="PortPassThruSummaryView" /> class.
        /// </summary>
        public PortPassThruSummaryView()
        {
            // Loads the markup whose x:Class names this type; the named text blocks are set only
            // afterwards.
            this.InitializeComponent();
        }
    }
}
