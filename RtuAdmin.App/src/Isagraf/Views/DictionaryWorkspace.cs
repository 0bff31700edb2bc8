/*
 * Hosts one RTU's dictionary table under a toolbar that filters it, clears the filter, and asks
 * for new rows or protocols. The filter text lives in a static field, so all instances share it
 * and a new workspace opens with the last filter applied. The constructor registers for change
 * notifications and then calls Init, which stores the RTU and data set and builds the table. Each
 * later notification rebuilds the table with the current filter.
 */
namespace RtuAdmin.App.Isagraf.Views
{
    using System;
    using System.Windows.Forms;
    using RtuAdmin.App.Framework;
    using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
    using RtuAdmin.App.Framework.Security.RBAC;
    using RtuAdmin.App.IsaGrafCs;
    using RtuAdmin.App.Isagraf.Views.Dictionary.ProtocolsTable;
    using RtuAdmin.App.Utilities;
    using IxvoRio.NWorkflow;
    using global::Zalnemex.Utilities.Logging;

    public partial class DictionaryWorkspace : UserControl, IChangeListener<object>
    {
        private readonly ILogger _logger;
        private readonly bool _testMode;
        /// <summary>
        /// Set in the constructor, then replaced by Init. Every table setup and permission check
        /// uses it.
        /// </summary>
        private IAccessControl _accessController;
        private IIsaGrafDataSet _isaDataSet;
        private Rtu _rtu;

        public DictionaryWorkspace(Rtu rtu, IIsaGrafDataSet isaDataSet, bool testMode, IChangedBroadcaster<object> changeBroadcaster,
            ILogger logger)
        {
            _accessController = rtu.Project.Authentication;
            _testMode = testMode;
            _logger = logger.GetChild("Dictionary");
            InitializeComponent();
            // From here on, each broadcast change rebuilds the table through OnChange.
            changeBroadcaster.AddListener(this);
            Init(rtu, isaDataSet, rtu.Project.Authentication);
        }

        public DictionaryOutlookTable DictionaryTable => dictionaryTable;


        public void AskNewVariables()
        {
            // Does nothing while the table is hidden. The prompt for a new row is handed to the
            // data set's WaitWhileLoading together with this control.
            if (dictionaryTable.Visible &&
                _accessController.NotifyIfUserMayPerformOperation(PermissionID.DictionaryEdit))
            {
                _isaDataSet.WaitWhileLoading(this, new MethodInvoker(dictionaryTable.AskNewRow));
            }
        }

        public void ClearFilter()
        {
            // Skips the rebuild when the filter is already empty. For example, clicking Clear
            // twice rebuilds the table only once.
            if (dictionaryTable.Visible && (_filter != null) && (_filter != ""))
            {
                _filter = "";
                dictionaryTable.Setup(_rtu, _isaDataSet, _filter, _accessController);
                filterBox.Text = _filter;
            }
        }

        public void Init(Rtu rtu, IIsaGrafDataSet isaDataSet, IAccessControl accessControl)
        {
            _accessController = accessControl;

            // The toolbar cannot be clicked while the table is being rebuilt.
            panel1.Enabled = false;

            _rtu = rtu;
            _isaDataSet = isaDataSet;
            RefreshDictionaryTable();
            // Shows the shared static filter, which another instance may have set.
            filterBox.Text = _filter;

            panel1.Enabled = true;

            dictionaryTable.SetTestMode(_testMode);
        }

        void IChangeListener<object>.OnChange(object state)
        {
            RefreshDictionaryTable();
        }

        private void RefreshDictionaryTable()
        {
            dictionaryTable.Setup(_rtu, _isaDataSet, _filter, _accessController);
        }

        private void BtnClearClick(object sender, EventArgs e)
        {
            _logger.Info("'Clear' button clicked");
            ClearFilter();
        }

        private void BtnFilterClick(object sender, EventArgs e)
        {
            _logger.Info("'Filter' button clicked");
            if (dictionaryTable.Visible)
            {
                _filter = filterBox.Text;
                // Unlike RefreshDictionaryTable and ClearFilter, this Setup overload is given no
                // RTU. The filter is saved only when the table is visible.
                dictionaryTable.Setup(_isaDataSet, _filter, _accessController);
            }
        }

        private void BtnNewClick(object sender, EventArgs e)
        {
            _logger.Info("'New' button clicked");
            // The same permission is checked again inside AskNewVariables.
            if (_accessController.NotifyIfUserMayPerformOperation(PermissionID.DictionaryEdit))
            {
                AskNewVariables();
            }
        }

        private void BtnProtocolsClick(object sender, EventArgs e)
        {
            _logger.Info("'Protocols' button clicked");
            if (dictionaryTable.Visible)
            {
                _isaDataSet.WaitWhileLoading(this, new MethodInvoker(dictionaryTable.AskNewProtocol));
            }
        }

        private void filterBox_KeyDownHandler(object sender, KeyEventArgs e)
        {
            // Pressing Enter in the filter box acts like clicking Filter, including its visibility
            // check.
            if (e.KeyCode == Keys.Return)
            {
                BtnFilterClick(sender, e);
            }
        }
    }
}
