/*
 * Builds a modal WinForms dialog that edits the settings of one protocol on an RTU. The
 * constructor lays out the designer controls first and then runs CustomInitialize, which uses the
 * protocol type to choose a main control for the General tab and any extra tab controls. It keeps
 * them in _ctrl and _extraControls and sets read-only mode from a permission check. On OK,
 * okButton_Click casts those same fields back, by type and by array index, and calls UpdateConfig
 * on each one. For the DNP slave type, the Archive and Advanced sub-dialogs also read
 * per-processor RTU parameters through _rtu, and the Advanced sub-dialog writes them back. Help
 * requests open a user-guide topic chosen by protocol type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Help;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Protocols
{
	/// <summary>
	/// Dialog for one protocol's settings. The General tab holds the main control for the protocol
	/// type, and each extra control gets its own tab after it. The DNP slave type also gets the
	/// Defaults, Archive and Advanced buttons.
	/// </summary>
	public class ProtocolSettingsDialog : ConfigDialogBase
	{
		private readonly IAccessControl _accessController;
        private readonly IIsaGrafDataSet _isaDataSet;
        private readonly ILogger _logger;
	    /// <summary>
	    /// ProtocolType picks the branch in every switch in this class, and ProtConfig is cast to
	    /// the config class that matches that type. The casts keep the same reference, so the
	    /// controls and sub-dialogs change this object directly.
	    /// </summary>
	    private readonly ProtocolData _protocolData;
		private readonly Rtu _rtu;

		/// <summary>
		/// Stays null until the Archive dialog is first opened. After that it holds the archiving
		/// settings last accepted with OK. The class writes them nowhere else, so code outside must
		/// read them from this public field.
		/// </summary>
		public DnpArchivingParams DnpArchParams;

        /// <summary>
        /// Main control placed on the General tab. It stays null for any protocol type that has no
        /// case in CustomInitialize, or when that case throws.
        /// </summary>
        private UserControl _ctrl;
	    /// <summary>
	    /// One control per extra tab, in the same order the tabs are added. okButton_Click relies
	    /// on that order when it casts by index.
	    /// </summary>
	    private UserControl[] _extraControls;

        private readonly IContainer components;
	    private TabPage GeneralTab;
	    private Button advancedButton;
	    private Button archiveButton;
	    private Button cancelButton;
	    private Button defaultsButton;
	    private Button okButton;
	    private TabControl tabControl1;

	    public ProtocolSettingsDialog(Rtu rtu, ProtocolData protocolData, IIsaGrafDataSet isaDataSet, IAccessControl accessController, ILogger logger)
        :base(accessController)
		{
			_rtu = rtu;
			_protocolData = protocolData;
            _isaDataSet = isaDataSet;
            _accessController = accessController;
		    _logger = logger;

		    // InitializeComponent must run first because CustomInitialize wires events on the
		    // designer buttons and adds pages to tabControl1.
		    InitializeComponent();
			CustomInitialize();
		}

        /// <summary>
        /// Gives ConfigDialogBase the designer's OK button.
        /// </summary>
        protected override Button OkButton
        {
            get { return okButton; }
        }

	    private void CustomInitialize()
		{
            // The title-bar Help button and the F1 key both lead to OpenHelp. OK, Defaults,
            // Archive and Advanced each switch on the protocol type again.
            okButton.Click += okButton_Click;
            defaultsButton.Click += defaultsButton_Click;
            archiveButton.Click += archiveButton_Click;

            advancedButton.Click += AdvancedButtonClick;

            HelpButtonClicked += ProtocolSettingsDlgHelpButtonClicked;
            HelpRequested += ProtocolSettingsDlgHelpRequested;

			// Replaces the icon loaded from resources in InitializeComponent with the icon
			// associated with the running executable.
			Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);

            // Starts empty so protocols without extra tabs, or a switch that throws early, still
            // leave a non-null array for the read-only loop below.
            _extraControls = new UserControl[0];
			try
			{
                // The designer leaves Archive and Advanced visible, so all three buttons are
                // hidden here. Only the DNP slave case turns any of them back on.
                defaultsButton.Visible = false;
                archiveButton.Visible = false;
                advancedButton.Visible = false;


			    // A protocol type with no case here leaves _ctrl null, so the General tab stays
			    // empty and OK only closes the dialog.
			    switch (_protocolData.ProtocolType)
			    {
			        case RtuProtocolType.Kingfisher:
			            {
			                // If ProtConfig is not the expected class, the cast throws before
			                // _ctrl is set. The catch below logs it, and the General tab stays
			                // empty.
			                var param = (KFProtocolConfig) _protocolData.ProtConfig;
			                _ctrl = new ProtocolConfigKFControl(param);
			                break;
			            }

			        case RtuProtocolType.Dnp3SlaveEthernet:
			            {
			                var param = (DnpSlaveProtocolConfig) _protocolData.ProtConfig;
			                // Only the DNP slave control also gets the RTU, the ISaGRAF data set
			                // and the logger. The Archive and Defaults buttons later cast _ctrl
			                // back to this type.
			                _ctrl = new ProtocolConfigDNPSlaveControl(_rtu, param, _isaDataSet, _logger);
			                // The order of these controls fixes the tab order and the indices 0 to
			                // 4 that okButton_Click casts back to the same types.
			                _extraControls = new UserControl[] {new DnpSlaveLinkControl(param),
                                                                new DnpSlaveTimeoutsControl(param),
                                                                new DnpSlaveEventControl(param),
                                                                new DnpSlaveAuthenticationControl(param),
                                                                new DnpMappingControl(param)
                            };


                            // Defaults always shows for DNP slave. Archive and Advanced also
                            // depend on the ToolboxApplication flags ShowDnpArchive and
                            // ShowDeveloper.
                            defaultsButton.Visible = true;
                            if (ToolboxApplication.ShowDnpArchive)
                                archiveButton.Visible = true;

                            if (ToolboxApplication.ShowDeveloper)
			                {
			                    advancedButton.Visible = true;
			                    // With Archive hidden, Advanced moves into its slot so no gap is
			                    // left. For example, Advanced moves from (161, 424) to (85, 424).
			                    if (!archiveButton.Visible)
			                        advancedButton.Location = new Point(archiveButton.Location.X, archiveButton.Location.Y);
			                }
                            break;
			            }

			        case RtuProtocolType.Dnp3MasterEthernet:
			            {
			                var param = (DnpMasterProtocolConfig) _protocolData.ProtConfig;
			                _ctrl = new DnpMasterLinkControl(param);
			                break;
			            }

			        case RtuProtocolType.SnmpDaemon:
			            {
                            var param = (SnmpDaemonSlaveProtocolConfig)_protocolData.ProtConfig;
                            _ctrl = new ProtocolConfigSNMPDaemonControl(param);
			                break;
			            }

			        case RtuProtocolType.Iec101:
			            {
                            var param = (Iec101ProtocolConfig)_protocolData.ProtConfig;
                            _ctrl = new ProtocolConfigIecControl(param, _protocolData.ProtocolType);
                            _extraControls = new UserControl[] {new Iec101LinkControl(param), new Iec101TimeoutsControl(param)};
					        break;
			            }

			        case RtuProtocolType.Iec104:
			            {
			                var param = (Iec104ProtocolConfig) _protocolData.ProtConfig;
			                _ctrl = new ProtocolConfigIecControl(param, _protocolData.ProtocolType);
			                _extraControls = new UserControl[] {new Iec104LinkControl(param), new Iec104MessagesControl(param)};
			                break;
			            }

			        case RtuProtocolType.NTPDaemon:
			            {
			                var param = (NtpProtocolConfig) _protocolData.ProtConfig;
			                _ctrl = new ProtocolConfigNtpControl(param);
			                break;
			            }

			        case RtuProtocolType.VrrpDaemon:
			            {
			                var param = (VrrpProtocolConfig) _protocolData.ProtConfig;
			                _ctrl = new ProtocolConfigVrrpControl(param);
			                break;
			            }
                    case RtuProtocolType.Http:
                        {
                            var param = (HttpProtocolConfig)_protocolData.ProtConfig;
                            // The HTTP, port 6008 and Modbus controls also receive the OK button
                            // itself.
                            _ctrl = new ProtocolConfigHttpControl(param, okButton);
                            break;
                        }
                    case RtuProtocolType.Port6008:
                        {
                            var param = (P6008ProtocolConfig)_protocolData.ProtConfig;
                            _ctrl = new ProtocolConfigP6008Control(param, okButton);
                            break;
                        }
                    case RtuProtocolType.Modbus485Master:
                        {
                            var param = (MbTcpProtocolConfig)_protocolData.ProtConfig;
                            _ctrl = new ProtocolConfigMbTcpControl(param, okButton);
                            break;
                        }
			    }

			    if (_ctrl != null)
			    {
			        // The main control and every extra control get the same origin, size and tab
			        // index, so each one fills its own tab page the same way.
			        _ctrl.Location = new Point(0, 0);
			        // Fills a 386 x 382 tab page, the General tab's designer size, with one pixel
			        // to spare each way.
			        _ctrl.Size = new Size(385, 380);
			        _ctrl.TabIndex = 0;
			        // Page 0 is GeneralTab from InitializeComponent, the only page that exists
			        // before the extra tabs are added.
			        tabControl1.TabPages[0].Controls.Add(_ctrl);
			    }

			    if (_extraControls != null)
			    {
			        foreach (var control in _extraControls)
			        {
			            control.Location = new Point(0, 0);
			            control.Size = new Size(385, 380);
			            control.TabIndex = 0;

			            // The tab title is taken from the control's Tag, which must hold a string;
			            // the new page is always the last one.
			            tabControl1.TabPages.Add((string) control.Tag);
			            // TabPages.Add(string) creates a page with that text. The page is then
			            // fetched by its position as the last one so the control can be placed on
			            // it.
			            var vTabPage = tabControl1.TabPages[tabControl1.TabPages.Count - 1];
			            vTabPage.Controls.Add(control);
			        }
			    }

			}
			catch (Exception ex)
			{
			    // Any exception from the switch or from building the tabs is logged and swallowed.
			    // The dialog still opens, and the read-only check below still runs.
			    _logger.ErrorException("Exception initialising protocol settings dialog.", ex);
			}

            // Without EDIT_COMMS_DATA permission the dialog is read-only. Here that marks the
            // title and disables the extra tabs' controls.
            ReadOnlyMode = !_accessController.HasPermission(PermissionID.EDIT_COMMS_DATA);
			if (ReadOnlyMode)
				Text += " (Read Only)";

			// Only the extra-tab controls are disabled here. The main control on the General tab
			// is not touched by this loop.
			foreach (var control in _extraControls)
				control.Enabled = !ReadOnlyMode;
		}
        /// <summary>
        /// Valid only for the DNP slave type because _ctrl is cast to the DNP slave control. The
        /// archiving settings are built on the first call and then kept in DnpArchParams across
        /// later calls.
        /// </summary>
        private void OpenDnpArchiveDialog()
        {
            var ctrl = (ProtocolConfigDNPSlaveControl)_ctrl;
            // The analog input count comes from the DNP slave control's current settings. A count
            // of 0 gives empty arrays and skips the loop.
            var numAI = ctrl.GetNumAI();

            var names = new string[numAI];
            var tbSyms = new ToolboxSymbol[numAI];

            // A null DnpArchParams means this is the first Archive open for this dialog instance.
            // Only then are the RTU parameters and the per-symbol settings loaded.
            var newParams = DnpArchParams == null;
            if (newParams)
            {
                DnpArchParams = new DnpArchivingParams(numAI);
                // Per-processor RTU parameters supply defaults of 7 days for both periods.
                // Archiving is on only when the stored flag equals 1.
                DnpArchParams.Hourly.Days = _rtu.GetIntParam("dnpHourlyDays", 7, _rtu.ProcessorId);
                DnpArchParams.Daily.Days = _rtu.GetIntParam("dnpDailyDays", 7, _rtu.ProcessorId);
                DnpArchParams.Hourly.On = _rtu.GetIntParam("dnpHourArchive", 0, _rtu.ProcessorId) == 1;
                DnpArchParams.Daily.On = _rtu.GetIntParam("dnpDayArchive", 0, _rtu.ProcessorId) == 1;
            }

            for (int i = 0; i < numAI; i++)
            {
                // Analog inputs are looked up by the symbol names DNPAI0 to DNPAI(numAI - 1).
                var symName = "DNPAI" + i;

                // A name not found in the data set leaves a null slot in tbSyms. For new params,
                // it also skips loading that item's per-item settings.
                var isgSym = _isaDataSet.Symbols.Get(symName, 1, _isaDataSet.RefResource);
                if (isgSym != null)
                {
                    tbSyms[i] = new ToolboxSymbol(_rtu, isgSym.IsaDataSet, isgSym.Row, _logger);

                    var ioSym = tbSyms[i].ToolboxIoSym;
                    if (ioSym != null)
                    {
                        // Stores the module found for the I/O symbol on the symbol before its
                        // description is read.
                        ioSym.ToolboxModule = ioSym.FindModule();
                        var description = ioSym.Description;
                    }

                    // Per-item settings come from the symbols only when the params were just
                    // created. Later calls keep the values the user last accepted.
                    if (newParams)
                    {
                        DnpArchParams.Hourly.ActiveItems[i] = tbSyms[i].DnpParams.HourlyArchiving;
                        DnpArchParams.Daily.ActiveItems[i] = tbSyms[i].DnpParams.DailyArchiving;
                        DnpArchParams.Hourly.CalcOptionItems[i] = tbSyms[i].DnpParams.HourlyCalcOption;
                        DnpArchParams.Daily.CalcOptionItems[i] = tbSyms[i].DnpParams.DailyCalcOption;
                    }
                }
                else
                    tbSyms[i] = null;

                // Every index gets a name whether or not its symbol was found. For example, numAI
                // = 3 gives DNPAI0, DNPAI1 and DNPAI2.
                names[i] = (string)symName.Clone();
            }

            // Trims or pads the lists to the current analog input count, which can differ from the
            // count at creation. New entries are inactive with calc option 0.
            DnpArchParams.Hourly.Actives.Resize(numAI, false);
            DnpArchParams.Daily.Actives.Resize(numAI, false);

            DnpArchParams.Hourly.CalcOptions.Resize(numAI, 0);
            DnpArchParams.Daily.CalcOptions.Resize(numAI, 0);

            var dlg = new DnpArchivingDialog(_accessController);

            // The hourly and daily settings share one names array, so both lists show the same
            // item labels in the same order.
            DnpArchParams.Hourly.Names = names;
            DnpArchParams.Daily.Names = names;

            // The sub-dialog edits a clone, so Cancel leaves DnpArchParams unchanged.
            dlg.Params = DnpArchParams.Clone();

            // The sub-dialog is owned by this form. Nothing is written to _rtu here; accepted
            // settings reach other code only through DnpArchParams.
            var res = dlg.ShowDialog(this);
            if (res == DialogResult.OK)
                DnpArchParams = dlg.Params;
        }

        /// <summary>
        /// Kingfisher only sets helpIndex and then opens help without a topic. Every other type
        /// opens its topic directly, and DNP master shares the slave overview.
        /// </summary>
        void OpenHelp()
        {
            // Stays empty for every type except Kingfisher, so the generic help.Show() below runs
            // only for that type.
            var helpIndex = "";

            // The context help is bound to this form and to "User Guide.chm". Each case picks one
            // topic.
            var help = new ContextHelp(new UserGuide(this, "User Guide.chm"));
            switch (_protocolData.ProtocolType)
            {
                case RtuProtocolType.Kingfisher:
                    helpIndex = "Protocols - Kingfisher";
                    break;

                case RtuProtocolType.Dnp3SlaveEthernet:
                case RtuProtocolType.Dnp3MasterEthernet:
                    help.Show(HelpTopics.DnpOverviewSlave);
                    break;

                case RtuProtocolType.UrAlpha:
                case RtuProtocolType.RedBoxMaster:
                case RtuProtocolType.Modbus485Master:
                    help.Show(HelpTopics.ModbusOverview);
                    break;

                case RtuProtocolType.NMEA0183:
                case RtuProtocolType.SnmpDaemon:
                case RtuProtocolType.XagwdDaemon:
                    help.Show(HelpTopics.ProtocolsMiscOther);
                    break;

                case RtuProtocolType.FTPClient:
                    help.Show(HelpTopics.FtpOverview);
                    break;

                case RtuProtocolType.Ximega:
                    help.Show(HelpTopics.XmgOverview);
                    break;

                case RtuProtocolType.NTPDaemon:
                    help.Show(HelpTopics.NtpOverview);
                    break;
                
                // Any type with no case above, for example IEC 101, IEC 104, HTTP or VRRP, gets
                // the communications ports topic.
                default:
                    help.Show(HelpTopics.CommunicationsPorts);
                    break;
            }

            if (!string.IsNullOrWhiteSpace(helpIndex))
                help.Show();
        }

        /// <summary>
        /// Both help handlers ignore their event arguments and show the same topic for the current
        /// protocol type.
        /// </summary>
        private void ProtocolSettingsDlgHelpButtonClicked(object sender, CancelEventArgs e)
        {
            OpenHelp();
        }

        private void ProtocolSettingsDlgHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            OpenHelp();
        }

		/// <summary>
		/// Event number and event time are per-processor RTU parameters, read with a default of 0.
		/// Max events and max delay live in the protocol config. Both are written back only on OK.
		/// </summary>
		private void AdvancedButtonClick(object sender, System.EventArgs e)
		{
			// Only DNP slave has a case. For any other type the click does nothing, and the button
			// is never made visible for them.
			switch(_protocolData.ProtocolType)
			{
				case RtuProtocolType.Dnp3SlaveEthernet:
				{
					var config = (DnpSlaveProtocolConfig)_protocolData.ProtConfig;

				    // Opened without an owner form, unlike the Archive sub-dialog, which is shown
				    // with this form as owner.
				    var dlg = new DnpAdvancedDialog(_accessController);

                    int evtNum = _rtu.GetIntParam("dnpEventNumber", 0, _rtu.ProcessorId);
				    int evtTime = _rtu.GetIntParam("dnpEventTime", 0, _rtu.ProcessorId);

				    dlg.EventNumber = evtNum;
				    dlg.EventTime = evtTime;
				    dlg.MaxNumberEvents = config.MaxNumberEvents;
				    dlg.MaxDelayTime = config.MaxDelayTime;

				    // Cancel in the sub-dialog leaves both the RTU parameters and the config
				    // unchanged.
				    var res = dlg.ShowDialog();
				    if (res == DialogResult.OK)
				    {
				        evtNum = dlg.EventNumber;
				        evtTime = dlg.EventTime;
					    
                        // save new values
                        _rtu.SetIntParam("dnpEventNumber", evtNum, _rtu.ProcessorId);
                        _rtu.SetIntParam("dnpEventTime", evtTime, _rtu.ProcessorId);

                        config.MaxNumberEvents = dlg.MaxNumberEvents;
                        config.MaxDelayTime = dlg.MaxDelayTime;
				    }

					break;
				}
			}
		}
        private void archiveButton_Click(object sender, EventArgs e)
        {
            // Archive is shown only for DNP slave, and only when ShowDnpArchive is set, so this
            // one case covers every click that can happen.
            switch (_protocolData.ProtocolType)
            {
                case RtuProtocolType.Dnp3SlaveEthernet:
                    OpenDnpArchiveDialog();
                    break;
            }
        }

        private void defaultsButton_Click(object sender, EventArgs e)
        {
            switch (_protocolData.ProtocolType)
            {
                case RtuProtocolType.Dnp3SlaveEthernet:
                    {
                        // The reset itself is done inside the DNP slave control, which gets the
                        // access controller to use.
                        var ctrl = (ProtocolConfigDNPSlaveControl) _ctrl;
                        ctrl.DoDefaultsButton(_accessController);
                        break;
                    }

            }
        }

		/// <summary>
		/// Copies each tab's edits into the protocol config. The casts depend on the same
		/// type-to-control mapping and extra-tab order built in CustomInitialize, so if
		/// initialisation failed partway, a cast here can throw.
		/// </summary>
		private void okButton_Click(object sender, System.EventArgs e)
		{
			switch(_protocolData.ProtocolType)
			{
				case RtuProtocolType.Kingfisher:
					{
						var control = (ProtocolConfigKFControl)_ctrl;
						control.UpdateConfig();
						break;
					}
				case RtuProtocolType.Dnp3SlaveEthernet:
					{
						// The main control is updated first, then the five extra controls in tab
						// order: link, timeouts, events, authentication and mapping, at indices 0
						// to 4.
						var control = (ProtocolConfigDNPSlaveControl)_ctrl;
						control.UpdateConfig();
						var control2 = (DnpSlaveLinkControl)_extraControls[0];
						control2.UpdateConfig();
						var control3 = (DnpSlaveTimeoutsControl)_extraControls[1];
						control3.UpdateConfig();
						var control4 = (DnpSlaveEventControl)_extraControls[2];
						control4.UpdateConfig();
						var control5 = (DnpSlaveAuthenticationControl)_extraControls[3];
						control5.UpdateConfig();
						var control6 = (DnpMappingControl)_extraControls[4];
						control6.UpdateConfig();
						break;
					}
				case RtuProtocolType.Dnp3MasterEthernet:
					{
						var control = (DnpMasterLinkControl)_ctrl;
						control.UpdateConfig();
						break;
					}
				case RtuProtocolType.SnmpDaemon:
					{
                        var control = (ProtocolConfigSNMPDaemonControl)_ctrl;
                        control.UpdateConfig();
						break;
					}
				case RtuProtocolType.NTPDaemon:
					{
						var control = (ProtocolConfigNtpControl)_ctrl;
						control.UpdateConfig();
						break;
					}
				case RtuProtocolType.Iec101:
						{
						// IEC 101 and IEC 104 share one main control class but use different
						// extra-tab classes at indices 0 and 1.
						var control = (ProtocolConfigIecControl)_ctrl;
						control.UpdateConfig();
						var control2 = (Iec101LinkControl)_extraControls[0];
						control2.UpdateConfig();
						var control3 = (Iec101TimeoutsControl)_extraControls[1];
						control3.UpdateConfig();
					    break;
						}
				case RtuProtocolType.Iec104:
						{
						var control = (ProtocolConfigIecControl)_ctrl;
						control.UpdateConfig();
						var control2 = (Iec104LinkControl)_extraControls[0];
						control2.UpdateConfig();
						var control3 = (Iec104MessagesControl)_extraControls[1];
						control3.UpdateConfig();
					    break;
						}

                case RtuProtocolType.Http:
                    {
                        var control = (ProtocolConfigHttpControl)_ctrl;
                        control.UpdateConfig();
                        break;
                    }

                case RtuProtocolType.Port6008:
                    {
                        var control = (ProtocolConfigP6008Control)_ctrl;
                        control.UpdateConfig();
                        break;
                    }

                case RtuProtocolType.Modbus485Master:
			        {
                        var control = (ProtocolConfigMbTcpControl)_ctrl;
                        control.UpdateConfig();
                        break;
			        }

                case RtuProtocolType.VrrpDaemon:
                    {
                        var control = (ProtocolConfigVrrpControl)_ctrl;
                        control.UpdateConfig();
                        break;
                    }

		    }

			// Unlisted protocol types still close with OK without copying anything.
			DialogResult = DialogResult.OK;
		}

        protected override void Dispose(bool disposing)
		{
			// components is disposed only when this is a real dispose and the field is not null.
			// The base class then releases the form.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// Designer layout, called first by the constructor. The tab control sits at (9, 10) with a
        /// size of 394 x 408, and the buttons share the row y = 424 below it. Defaults, Archive and
        /// Advanced start at x = 9, 85 and 161, which is a 70-pixel width plus a 6-pixel gap. That
        /// spacing is why moving Advanced to Archive's location leaves no hole. Cancel sets
        /// DialogResult.Cancel directly, while OK is wired to okButton_Click in CustomInitialize.
        /// </summary>
        protected void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ProtocolSettingsDialog));
            cancelButton = new Button();
            okButton = new Button();
            GeneralTab = new TabPage();
            tabControl1 = new TabControl();
            defaultsButton = new Button();
            archiveButton = new Button();
            advancedButton = new Button();
            tabControl1.SuspendLayout();
            SuspendLayout();
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(328, 424);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 13;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(247, 424);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 12;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            // 
            // GeneralTab
            // 
            GeneralTab.BackColor = Color.FromArgb(250, 249, 248);
            GeneralTab.Location = new Point(4, 22);
            GeneralTab.Name = "GeneralTab";
            GeneralTab.Padding = new Padding(3);
            GeneralTab.Size = new Size(386, 382);
            GeneralTab.TabIndex = 0;
            GeneralTab.Text = "General";
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(GeneralTab);
            tabControl1.Location = new Point(9, 10);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(394, 408);
            tabControl1.TabIndex = 11;
            // 
            // defaultsButton
            // 
            defaultsButton.Location = new Point(9, 424);
            defaultsButton.Name = "defaultsButton";
            defaultsButton.Size = new Size(70, 23);
            defaultsButton.TabIndex = 14;
            defaultsButton.Text = "Defaults";
            defaultsButton.UseVisualStyleBackColor = true;
            defaultsButton.Visible = false;
            // 
            // archiveButton
            // 
            archiveButton.Location = new Point(85, 424);
            archiveButton.Name = "archiveButton";
            archiveButton.Size = new Size(70, 23);
            archiveButton.TabIndex = 15;
            archiveButton.Text = "Archive";
            archiveButton.UseVisualStyleBackColor = true;
            // 
            // advancedButton
            // 
            advancedButton.Location = new Point(161, 424);
            advancedButton.Name = "advancedButton";
            advancedButton.Size = new Size(70, 23);
            advancedButton.TabIndex = 16;
            advancedButton.Text = "Advanced";
            advancedButton.UseVisualStyleBackColor = true;
            // 
            // ProtocolSettingsDialog
            // 
            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new Size(404, 452);
            Controls.Add(advancedButton);
            Controls.Add(archiveButton);
            Controls.Add(defaultsButton);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(tabControl1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ProtocolSettingsDialog";
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Edit Protocol";
            tabControl1.ResumeLayout(false);
            ResumeLayout(false);
        }
	}
}
