/*
 * Keeps the connection toolbar button, its split-button counterpart and the connection menu item
 * in step with the selected RTU and its project's FTA server. It routes their clicks either to the
 * FTA server pane or to the custom connection settings command. Every selected-context change and
 * every CanExecute notification from that command runs Update. Update recomputes the tooltip, the
 * text, which control is visible, the enabled state and the check marks. Click handlers that
 * change an RTU's ConnectViaFta flag call Update before acting, because Execute chooses its route
 * from the check state that Update writes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.DotNetInterop;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Presenters;
using RtuAdmin.App.Properties;
using RtuAdmin.App.Utilities;
using IRtu = RtuAdmin.App.Framework.IRtu;
using IProject = RtuAdmin.App.Framework.IProject;

namespace RtuAdmin.App.Controllers
{
    public class ShowConnectionSettingsController : IChangeListener<SelectedContextChangedEvent>, ICommandListener
    {
        private readonly ToolStripMenuItem _connectionMenuItem;
        private readonly ToolStripButton _connectionToolbarButton;
        private readonly ToolStripSplitButton _connectionToolbarSplitButton;
        private readonly ToolStripMenuItem _customSettingsButton;
        private readonly ILogger _logger;
        private readonly IMainFormPresenter _mainFormPresenter;
        private readonly IConnectionCommandTextFormatter _textFormatter;
        /// <summary>
        /// Command whose CanExecute drives the enabled state and hint text, and which opens the
        /// custom settings when FTA is not chosen.
        /// </summary>
        private readonly IWinformCommand _showCustomSettingsCommand;
        private readonly ToolStripMenuItem _viaFtaButton;
        private ToolStripMenuItem _viaFtaMenuItem;
        private readonly ToolStripMenuItem _customSettingsMenuItem;

        /// <summary>
        /// Builds two parallel pairs of FTA and custom-settings items, one pair for the split
        /// button's drop-down and one for the menu item's sub-menu, because a WinForms
        /// ToolStripItem belongs to only one owner collection at a time. The split-button pair is
        /// added here; the menu pair is attached later by SetVisibility. The constructor does not
        /// call Update, so the controls keep their initial state until the first notification
        /// arrives.
        /// </summary>
        public ShowConnectionSettingsController(ToolStripButton connectionToolbarButton,
            ToolStripSplitButton connectionToolbarSplitButton, ToolStripMenuItem connectionMenuItem, IMainFormPresenter mainFormPresenter,
            IConnectionCommandTextFormatter textFormatter, ILogger logger)
        {
            _connectionToolbarButton = connectionToolbarButton;
            _connectionToolbarSplitButton = connectionToolbarSplitButton;
            _connectionMenuItem = connectionMenuItem;
            _mainFormPresenter = mainFormPresenter;
            _textFormatter = textFormatter;
            _showCustomSettingsCommand = mainFormPresenter.Operations.ShowConnectionSettingsCommand;
            _logger = logger;
            _viaFtaMenuItem = new ToolStripMenuItem("Connect via FTA server");
            _viaFtaMenuItem.Image = Resources.FTA1;
            _viaFtaMenuItem.Click += OnUseFtaButtonClicked;
            _viaFtaMenuItem.ToolTipText = "Connect to current RTU via FTA server.";

            _viaFtaButton = new ToolStripMenuItem("Connect via FTA server");
            _viaFtaButton.Image = Resources.FTA1;
            _viaFtaButton.ImageAlign = ContentAlignment.MiddleLeft;
            _viaFtaButton.Click += OnUseFtaButtonClicked;
            _viaFtaButton.ToolTipText = _viaFtaMenuItem.ToolTipText;

            _customSettingsMenuItem = new ToolStripMenuItem("Use custom settings ...");
            _customSettingsMenuItem.Click += UseCustomSettingsButtonClick;
            _customSettingsMenuItem.Image = _connectionMenuItem.Image;
            _customSettingsMenuItem.ShortcutKeys = Keys.F3;
            _customSettingsMenuItem.ShowShortcutKeys = true;
            _customSettingsMenuItem.ToolTipText = "Show project's connection settings.";

            _customSettingsButton = new ToolStripMenuItem();
            _customSettingsButton.Text = "Use custom settings ...";
            _customSettingsButton.Image = _connectionMenuItem.Image;
            _customSettingsButton.ImageAlign = ContentAlignment.MiddleLeft;
            _customSettingsButton.Click += UseCustomSettingsButtonClick;
            _customSettingsButton.ToolTipText = _customSettingsMenuItem.ToolTipText;

            _connectionToolbarSplitButton.DropDown.Items.AddRange(new ToolStripItem[]
            {
                _viaFtaButton,
                _customSettingsButton
            });

            _connectionToolbarButton.Click += OnShowConnectionButtonClick;
            // ButtonClick fires only for the main part of the split button, so it behaves like the
            // plain toolbar button while its arrow opens the drop-down.
            _connectionToolbarSplitButton.ButtonClick += OnShowConnectionButtonClick;
            _connectionMenuItem.Click += OnConnectionMenuItemClick;

            _mainFormPresenter.ContextService.AddListener((IChangeListener<SelectedContextChangedEvent>) this);
            _showCustomSettingsCommand.AddListener(this);
        }

        /// <summary>
        /// Turns FTA off for the current RTU, if one exists, then refreshes before Execute so that
        /// Execute reads the check state that follows the change.
        /// </summary>
        private void UseCustomSettingsButtonClick(object sender, EventArgs e)
        {
            var currentRtu = _mainFormPresenter.GetCurrentRtu();
            if (currentRtu != null)
            {
                var ftaRtuConfigurationModel = GetFtaRtuConfig(currentRtu);
                ftaRtuConfigurationModel.ConnectViaFta = false;
            }
            Update();
            Execute();
        }

        private IProject CurrentProject
        {
            get { return _mainFormPresenter.CurrentProjectService.Project; }
        }

        void IChangeListener<SelectedContextChangedEvent>.OnChange(SelectedContextChangedEvent state)
        {
            Update();
        }

        void ICommandListener.CanExecute(bool canExecute)
        {
            Update();
        }

        /// <summary>
        /// Routes by the FTA item's check mark rather than by the model: when it is checked, the
        /// FTA server pane opens; otherwise the custom settings command runs with a null argument.
        /// </summary>
        private void Execute()
        {
            if (_viaFtaButton.Checked)
            {
                ShowFtaServerPane();
                return;
            }
            _showCustomSettingsCommand.Execute(null);
        }

        /// <summary>
        /// Once SetVisibility has given the menu item a sub-menu, a click only opens it and the
        /// sub-items do the work. Without a sub-menu, the item acts like the toolbar button.
        /// </summary>
        private void OnConnectionMenuItemClick(object sender, EventArgs e)
        {
            _logger.Info("Connection menu item clicked.");
            if (!_connectionMenuItem.HasDropDownItems)
            {
                Execute();
            }
        }

        private void OnShowConnectionButtonClick(object sender, EventArgs e)
        {
            _logger.Info("Show connection button clicked.");
            Execute();
        }

        private void SetToolTip(bool ftaSelected)
        {
            var tipText = _textFormatter.GetToolTipText(ftaSelected);
            _connectionToolbarButton.ToolTipText = tipText;
            _connectionToolbarSplitButton.ToolTipText = tipText;
            _connectionMenuItem.ToolTipText = tipText;
        }

        private void SetText(bool ftaSelected)
        {
            // The hint text depends both on the FTA choice and on whether the settings command can
            // currently run.
            var text = _textFormatter.GetHintText(ftaSelected, _showCustomSettingsCommand.CanExecute);
            _connectionToolbarButton.Text = text;
            _connectionToolbarSplitButton.Text = text;
        }

        /// <summary>
        /// ftaSelected is true only when a single FTA server exists and reports ConnectViaFta for
        /// the current RTU. With no server, the plain button shows and the split button hides.
        /// SetSelected runs last so the check marks match the computed choice.
        /// </summary>
        public void Update()
        {
            var ftaServer = GetCurrentFtaServer();
            var ftaSelected = ftaServer != null && ftaServer.ConnectViaFta(_mainFormPresenter.GetCurrentRtu());
            SetToolTip(ftaSelected);
            SetText(ftaSelected);
            SetVisibility(ftaServer != null);
            SetEnables();
            SetSelected(ftaSelected);
        }

        /// <summary>
        /// With no current RTU, every item in both drop-downs is unchecked, so a later Execute
        /// falls through to the custom settings command.
        /// </summary>
        private void SetSelected(bool ftaSelected)
        {
            var rtu = _mainFormPresenter.GetCurrentRtu();
            if (rtu != null)
            {
                _viaFtaButton.Checked = ftaSelected;
                _viaFtaMenuItem.Checked = ftaSelected;
                _customSettingsButton.Checked = !ftaSelected;
                _customSettingsMenuItem.Checked = !ftaSelected;
            }
            else
            {
                foreach (ToolStripMenuItem item in _connectionToolbarSplitButton.DropDown.Items)
                {
                    item.Checked = false;
                }
                foreach (ToolStripMenuItem item in _connectionMenuItem.DropDown.Items)
                {
                    item.Checked = false;
                }
            }

        }

        /// <summary>
        /// Returns a server only when a project is open, exactly one RTU model is selected and the
        /// repository holds exactly one FTA server. For example, with two RTUs selected, or with
        /// zero or two servers, it returns null and Update hides the FTA choices.
        /// </summary>
        private ISeFtaModel GetCurrentFtaServer()
        {
            if (CurrentProject == null ||
                _mainFormPresenter.ContextService.SelectedItems.Get<IRtuModel>().Length != 1)
            {
                return null;
            }
            var servers = CurrentProject.Repositories.SeFTAs.GetAll().ToArray();
            return servers.Count() != 1 ? null : servers.First();
        }

        /// <summary>
        /// The plain button and the split button are shown alternately. The HasDropDownItems checks
        /// stop the menu pair from being added twice. Clearing detaches the two menu items without
        /// discarding them, so a later call can add them again.
        /// </summary>
        private void SetVisibility(bool canUseFtaServer)
        {
            _connectionToolbarButton.Visible = !canUseFtaServer;
            _connectionToolbarSplitButton.Visible = canUseFtaServer;
            if (!canUseFtaServer && _connectionMenuItem.HasDropDownItems)
            {
                _connectionMenuItem.DropDownItems.Clear();
            }
            else if (canUseFtaServer && !_connectionMenuItem.HasDropDownItems)
            {
                _connectionMenuItem.DropDownItems.AddRange(new ToolStripMenuItem[]
                {
                    _viaFtaMenuItem,
                    _customSettingsMenuItem
                });
            }
        }

        private void SetEnables()
        {
            var enabled = _showCustomSettingsCommand.CanExecute;
            _connectionToolbarButton.Enabled = enabled;
            _connectionToolbarSplitButton.Enabled = enabled;
            _connectionMenuItem.Enabled = enabled;
        }

        /// <summary>
        /// With an RTU present, sets its flag to FTA and refreshes the controls. It then validates
        /// the configuration and opens the FTA server pane only if errors remain, so a complete
        /// configuration just switches the mode. With no RTU, the pane opens directly.
        /// </summary>
        private void OnUseFtaButtonClicked(object sender, EventArgs e)
        {
            _logger.Info("Connect via FTA option selected.");
            var currentRtu = _mainFormPresenter.GetCurrentRtu();
            if (currentRtu != null)
            {
                var ftaRtuConfigurationModel = GetFtaRtuConfig(currentRtu);
                ftaRtuConfigurationModel.ConnectViaFta = true;
                Update();
                ftaRtuConfigurationModel.Validate();
                if (ftaRtuConfigurationModel.HasErrors)
                {
                    ShowFtaServerPane();
                }
            }
            else
            {
                ShowFtaServerPane();
            }
        }

        /// <summary>
        /// Picks the one configuration entry whose Rtu equals the given RTU; Single throws if there
        /// is none or more than one.
        /// </summary>
        private SeFtaRtuConfigurationModel GetFtaRtuConfig(IRtu currentRtu)
        {
            return GetCurrentFtaServer().FtaRtuConfigurations.Single(x => currentRtu.Equals(x.Rtu));
        }

        private void ShowFtaServerPane()
        {
            _mainFormPresenter.Navigation.ShowFtaServerPaneCommand.Execute(GetCurrentFtaServer());
        }
    }
}
