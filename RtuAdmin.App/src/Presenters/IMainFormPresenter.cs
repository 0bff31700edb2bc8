/*
 * Contract for the main form presenter. It exposes discovery selection, current project and
 * context services, application operations, navigation, a busy flag marked UsedImplicitly, the
 * current RTU, and error display that takes a control alongside the message.
 */
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Annotations;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.IsaGrafCs;

namespace RtuAdmin.App.Presenters
{
    public interface IMainFormPresenter
    {
        ISelectByDiscoveryController SelectByDiscoveryController { get; }
        ICurrentProjectService CurrentProjectService { get; }
        [UsedImplicitly] bool UiIsBusy { get; set; }
        IApplicationOperations Operations { get; }
        Framework.Context.ICurrentContextService ContextService { get; }
        Framework.Controllers.INavigationController Navigation { get; }

        IRtu GetCurrentRtu();

        void ShowError(Control connectionToolbarButton, string error);
    }
}
