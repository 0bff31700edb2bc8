/*
 * Exposes the current Telerik theme and whether preview features show, with commands to change the
 * theme and toggle preview features.
 */
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace RtuAdmin.App.Framework.Controllers
{
    public interface IViewOptionsController
    {
        Theme CurrentTheme { get; }
        bool ShowPreviewFeatures { get; }
        ICommand ToggleShowPreviewFeaturesCommand { get; }
        ICommand ChangeThemeCommand { get; }
    }
}
