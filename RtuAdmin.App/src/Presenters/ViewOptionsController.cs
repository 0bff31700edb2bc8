using System;
using System.Windows.Input;
using RtuAdmin.App.Framework.Controllers;
using Telerik.Windows.Controls;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Presenters
{
    /// <summary>
    /// The view options the panes share: the theme they are drawn in and whether preview features
    /// are shown. The commands change them.
    /// </summary>
    public class ViewOptionsController : IViewOptionsController
    {
        private readonly ILogger _logger;

        public ViewOptionsController(ILogger logger)
        {
            _logger = logger.GetChild("ViewOptions");
            ToggleShowPreviewFeaturesCommand = new Command(x =>
            {
                ShowPreviewFeatures = !ShowPreviewFeatures;
                _logger.Info("Show preview features: {0}", ShowPreviewFeatures);
            });
            ChangeThemeCommand = new Command(x =>
            {
                CurrentTheme = x as Theme;
                _logger.Info("Theme changed to {0}", CurrentTheme);
            });
        }

        public Theme CurrentTheme { get; private set; }

        public bool ShowPreviewFeatures { get; private set; }

        public ICommand ToggleShowPreviewFeaturesCommand { get; private set; }

        public ICommand ChangeThemeCommand { get; private set; }

        private sealed class Command : ICommand
        {
            private readonly Action<object> _execute;

            public Command(Action<object> execute)
            {
                _execute = execute;
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                _execute(parameter);
            }
        }
    }
}
