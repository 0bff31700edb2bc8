using RtuAdmin.PortPassThrus.ViewModels;
using System.Windows;

namespace RtuAdmin.PortPassThrus.Views
{
    /// <summary>
    /// The modal window of EditViewModel: its inner editor view above OK and Cancel. OK closes
    /// with a true DialogResult unless the editor still has errors; Cancel and the close box give
    /// false and null.
    /// </summary>
    public partial class EditView : Window
    {
        private readonly EditViewModel _viewModel;

        public EditView(EditViewModel viewModel)
        {
            _viewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasErrors)
            {
                return;
            }
            DialogResult = true;
        }
    }
}
