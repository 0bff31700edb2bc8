/*
 * Lets the user pick one serial port or "All Ports", runs SerialSearch over the choice, and lists
 * each RTU it finds in a status table. From there the user can open a status view for the selected
 * RTU. Init must run before the control is used: it stores the operations and logger, fills the
 * port combo and wires the table events. Searchers report progress through SerialPortSearch and
 * SerialPortFound, which queue SetButtonState on the UI thread. Destroy stops whatever the last
 * Search started. The static _com carries the chosen port across instances.
 */
using RtuAdmin.App.Framework;
using Zalnemex.Utilities.Logging;
using RtuAdmin.Framework.Protocols.KfZalnemex;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Protocols.Kf.Kingfisher;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App
{
	public class SerialSearchControl : UserControl
	{
		/// <summary>
		/// Static, so the last searched port is shared by every instance and survives
		/// re-initialisation; the project's port is read only while this is still null.
		/// </summary>
		static string _com;
		/// <summary>
		/// Child logger named "Serial", created in Init and handed to every search.
		/// </summary>
		ILogger _logger;
		IApplicationOperations _operations;

		/// <summary>
		/// Null until the first Search; each Search replaces it, and SetButtonState and Destroy
		/// read it as it stands.
		/// </summary>
		List<SerialSearch> _searchers;

		readonly System.ComponentModel.IContainer components = null;
		Label descriptionLabel;
		GroupBox groupBox3;
		Label label7;
		RtuStatusTable rtuStatusTable1;
		Button searchButton;
		SerialPortCombo serialPortCombo;
		Button statusButton;
		Button uploadButton;

		public SerialSearchControl()
		{
			InitializeComponent();
		}

		public RtuStatusTable Table { get { return rtuStatusTable1; } }

		/// <summary>
		/// Stops the searchers started by the most recent Search.
		/// </summary>
		public void Destroy() { SerialSearch.KillMultiSearch(_searchers); }

		public void Init(IApplicationOperations operations, ILogger logger)
		{
			_operations = operations;
			_logger = logger.GetChild("Serial");
			serialPortCombo.Init();
			// Added after Init fills the combo, so index 0 is the entry that makes Search run the
			// multi-port path.
			serialPortCombo.Items.Insert(0, "All Ports");

			if (ToolboxApplication.RootForm.Presenter.CurrentProject != null && _com == null)
			{
				var csp = new ConnectionSetupParams(ToolboxApplication.RootForm.Presenter.CurrentProject.Database.TblProjectParam);
				_com = csp.Com;
			}

			// The remembered port is selected only if the combo still lists it; otherwise the
			// combo keeps its default.
			if (_com != null && serialPortCombo.Items.Contains(_com))
			{
				serialPortCombo.SelectedItem = _com;
			}

			// InitializeComponent already subscribed these handlers; removing before adding keeps
			// exactly one subscription, even when Init runs more than once.
			rtuStatusTable1.CellContentDoubleClick -= rtuStatusTable1_CellContentDoubleClick;
			rtuStatusTable1.CellContentDoubleClick += rtuStatusTable1_CellContentDoubleClick;
			rtuStatusTable1.CellContentClick -= rtuStatusTable1_CellContentClick;
			rtuStatusTable1.CellContentClick += rtuStatusTable1_CellContentClick;
			SetButtonState();
		}

		void Search()
		{
			// Stored in the shared _com, so a later Init reselects this entry, "All Ports"
			// included.
			_com = serialPortCombo.SelectedItem.ToString();
			// Earlier results are cleared before the new searchers start reporting.
			rtuStatusTable1.Clear();

			SerialSearch.FoundItem found = SerialPortFound;
			SerialSearch.SearchItem search = SerialPortSearch;

			// Only names starting with "COM" search a single port; "All Ports", or any other
			// entry, runs the multi-port search.
			if (_com.StartsWith("COM"))
			{
				// For example, "COM3" searches only that port.
				_searchers = SerialSearch.SoloSearch(_com, search, found, _logger);
			}
			else
			{
				_searchers = SerialSearch.MultiSearch(search, found, _logger);
			}
			// Disables Search and Status while the new search is running.
			SetButtonState();
		}


		void ShowStatus()
		{
			// Builds connection parameters from the selected table row; with no selection nothing
			// opens.
			var x = rtuStatusTable1.SelectedRtu;

			if (x == null)
			{
				return;
			}

			var kinit = new KFInitParams();
			kinit.ComPort = x.Com;
			kinit.Bps = x.Bps;

			// An IP address takes precedence over a serial port; with neither, no status view
			// opens.
			if (x.IpAddress != null)
			{
				kinit.ConnType = global::Zalnemex.Utilities.ConnectionSetupType.TCPIP;
			}
			else if (x.Com != null)
			{
				kinit.ConnType = global::Zalnemex.Utilities.ConnectionSetupType.Serial;
			}
			else
			{
				return;
			}
			// InitRTU is 65535 (ushort.MaxValue); Timeout is 5 * 1000 = 5000, with 3 retries.
			kinit.RepeatRate = 10;
			kinit.SystemID = 174;
			kinit.InitRTU = ushort.MaxValue;
			kinit.TargetRTU = x.RtuAddress;
			kinit.ViaRTU = 0;
			// A null address stays null; otherwise its text form is passed.
			kinit.IpAddress = x.IpAddress == null ? null : x.IpAddress.ToString();
			kinit.Timeout = 5 * 1000;
			kinit.Retries = 3;
			kinit.Modem = null;
			kinit.ModemEnabled = false;

			ToolboxApplication.RootForm.OpenRtuStatus(kinit);
		}

		void DoUpload()
		{
			var rtu = rtuStatusTable1.SelectedRtu;
			if (rtu != null)
			{
				// Only upload if we know the IP address.
				if (rtu.IpAddress != null)
				{
					_operations.Upload.UploadConfigurationCommand.Execute(rtu);
				}
			}
		}

		void SerialPortFound(SerialSearch searcher, int rtuAddress, string com, int bps)
		{
			// Results arriving while the control is hidden are dropped: no row is added and the
			// buttons are not refreshed.
			if (!Visible)
			{
				return;
			}
			try
			{
				// The found address goes in InitiatingRTU, alongside the port and speed that
				// answered.
				var re = new KFStatusEventArgs();
				re.Com = com;
				re.Bps = bps;
				re.InitiatingRTU = rtuAddress;
				// Addresses of zero or below are not listed, but the button state is still
				// refreshed.
				if (rtuAddress > 0)
				{
					rtuStatusTable1.Add(re);
				}

				// BeginInvoke queues the refresh onto the control's UI thread rather than running
				// it inside the search callback.
				BeginInvoke(new MethodInvoker(SetButtonState));
			}
			catch
			{
			}
		}

		void SerialPortSearch(SerialSearch searcher, string com, int bps)
		{
			// Refreshes the buttons on each search step, so their state follows the search as it
			// runs.
			BeginInvoke(new MethodInvoker(SetButtonState));
		}

		void SetButtonState()
		{
			bool searching = SerialSearch.IsMultiSearching(_searchers);
			searchButton.Enabled = !searching;
			// Status needs both an idle search and a selected row.
			statusButton.Enabled = !searching && rtuStatusTable1.SelectedRtu != null;
			uploadButton.Enabled = false;
			rtuStatusTable1.ActiveCircle = searching;
		}

		void rtuStatusTable1_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			// A click can change the selected row, so Status availability is re-evaluated.
			SetButtonState();
		}

		void rtuStatusTable1_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			ShowStatus();
		}

		void searchButton_Click(object sender, EventArgs e)
		{
			Search();
		}

		void statusButton_Click(object sender, EventArgs e)
		{
			ShowStatus();
		}

		void uploadButton_Click(object sender, EventArgs e)
		{
			DoUpload();
		}

		protected override void Dispose(bool disposing)
		{
			// Only designer-created components are disposed here; the searchers are stopped by
			// Destroy, not by this method.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		void InitializeComponent()
		{
			groupBox3 = new GroupBox();
			descriptionLabel = new Label();
			statusButton = new Button();
			searchButton = new Button();
			label7 = new Label();
			serialPortCombo = new SerialPortCombo();
			uploadButton = new Button();
			rtuStatusTable1 = new RtuStatusTable();
			groupBox3.SuspendLayout();
			SuspendLayout();
			// 
			// groupBox3
			// 
			groupBox3.Controls.Add(descriptionLabel);
			groupBox3.Location = new Point(14, 319);
			groupBox3.Name = "groupBox3";
			groupBox3.Size = new Size(358, 50);
			groupBox3.TabIndex = 46;
			groupBox3.TabStop = false;
			groupBox3.Text = "Description";
			// 
			// descriptionLabel
			// 
			descriptionLabel.Location = new Point(7, 20);
			descriptionLabel.Name = "descriptionLabel";
			descriptionLabel.Size = new Size(336, 24);
			descriptionLabel.TabIndex = 0;
			descriptionLabel.Text = "Find the port and speed of a serial connection to a RTU.";
			// 
			// statusButton
			// 
			statusButton.Location = new Point(138, 256);
			statusButton.Name = "statusButton";
			statusButton.Size = new Size(110, 23);
			statusButton.TabIndex = 49;
			statusButton.Text = "Status";
			statusButton.UseVisualStyleBackColor = true;
			statusButton.Click += new EventHandler(statusButton_Click);
			// 
			// searchButton
			// 
			searchButton.Location = new Point(262, 256);
			searchButton.Name = "searchButton";
			searchButton.Size = new Size(110, 23);
			searchButton.TabIndex = 50;
			searchButton.Text = "Search";
			searchButton.UseVisualStyleBackColor = true;
			searchButton.Click += new EventHandler(searchButton_Click);
			// 
			// label7
			// 
			label7.AutoSize = true;
			label7.ForeColor = SystemColors.ActiveCaption;
			label7.Location = new Point(14, 10);
			label7.Name = "label7";
			label7.Size = new Size(95, 13);
			label7.TabIndex = 51;
			label7.Text = "Discovered RTUs:";
			// 
			// serialPortCombo
			// 
			serialPortCombo.FormattingEnabled = true;
			serialPortCombo.Location = new Point(14, 292);
			serialPortCombo.Name = "serialPortCombo";
			serialPortCombo.Size = new Size(110, 21);
			serialPortCombo.TabIndex = 52;
			// 
			// uploadButton
			// 
			uploadButton.Enabled = false;
			uploadButton.Location = new Point(14, 256);
			uploadButton.Name = "uploadButton";
			uploadButton.Size = new Size(110, 23);
			uploadButton.TabIndex = 48;
			uploadButton.Text = "Upload";
			uploadButton.UseVisualStyleBackColor = true;
			uploadButton.Click += new EventHandler(uploadButton_Click);
			// 
			// rtuStatusTable1
			// 
			rtuStatusTable1.ActiveCircle = false;
			rtuStatusTable1.Location = new Point(14, 26);
			rtuStatusTable1.Name = "rtuStatusTable1";
			rtuStatusTable1.Size = new Size(358, 213);
			rtuStatusTable1.TabIndex = 47;
			rtuStatusTable1.CellContentDoubleClick += new EventHandler<DataGridViewCellEventArgs>(rtuStatusTable1_CellContentDoubleClick);
			rtuStatusTable1.CellContentClick += new EventHandler<DataGridViewCellEventArgs>(rtuStatusTable1_CellContentClick);
			// 
			// SerialSearchControl
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(serialPortCombo);
			Controls.Add(uploadButton);
			Controls.Add(statusButton);
			Controls.Add(searchButton);
			Controls.Add(rtuStatusTable1);
			Controls.Add(label7);
			Controls.Add(groupBox3);
			Name = "SerialSearchControl";
			Size = new Size(386, 382);
			groupBox3.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
