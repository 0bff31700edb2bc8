/*
 * Code-behind for the pass-through edit panel: it binds to the edit view model, passes validation
 * error events on to it, and watches key presses on the panel.
 */
using RtuAdmin.PortPassThrus.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RtuAdmin.PortPassThrus.Views
{
    public partial class PortRouteEditPanelView : UserControl
    {
        private readonly PortPassThruEditViewModel _viewModel;

        public PortRouteEditPanelView(PortPassThruEditViewModel viewModel)
        {
            _viewModel = viewModel;
            // DataContext is set before InitializeComponent so bindings created while the markup
            // loads resolve against the view model at once.
            DataContext = viewModel;
            InitializeComponent();

            KeyDown += OnKeyDown;
        }

        private void OnError(object sender, ValidationErrorEventArgs e)
        {
            _viewModel.OnError(sender, e);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F7
                && Keyboard.IsKeyDown(Key.LeftCtrl)
                && Keyboard.IsKeyDown(Key.RightCtrl)
                && !Keyboard.IsKeyDown(Key.LeftAlt)
                && !Keyboard.IsKeyDown(Key.RightAlt)
                && !Keyboard.IsKeyDown(Key.LeftShift)
                && !Keyboard.IsKeyDown(Key.RightShift))
            {
            }
        }
    }
}
