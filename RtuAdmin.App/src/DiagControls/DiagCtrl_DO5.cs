/*
 * Shows and controls the sixteen digital outputs of one module slot, split across two eight-row
 * parameter lists. CustomInitialize builds both lists and fills two 32-entry point caches with
 * nulls. Only when the protocol is initialised does it subscribe to I/O-value responses and start
 * two timers. commTimer either sends one pending output toggle or, when none is pending and no
 * reply is awaited, requests the output values; screenTimer copies cached values into the lists.
 * Row clicks flip the cached value and mark it changed, and every access to the caches here is
 * inside lock(this).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalnemex.Protocols.Kf.Kingfisher;

namespace RtuAdmin.App.DiagControls
{
    public class DiagCtrl_DO5 : DiagCtrl
    {
        public DiagCtrl_DO5(KfInitialiser kfInit, int slotNumber, RtuAdmin.App.Framework.ModulePoints modPointTypes, RtuAdmin.App.Modules.Module mod) :
            base(kfInit, slotNumber, modPointTypes, mod)
        {
            // Must run before CustomInitialize, which configures the lists and starts the timers
            // created here.
            InitializeComponent();
            CustomInitialize();
        }

        /// <summary>
        /// custom init code here
        /// </summary>
        private void CustomInitialize()
        {
            // Each list holds eight display values starting at -1; a row keeps -1 until
            // screenTimer reads an integer for it.
            DO_values1_8 = new List<Int32>();
            DO_values9_16 = new List<Int32>();
            for (int index = 0; index < 8; index++)
            {
                DO_values1_8.Add(-1);
                DO_values9_16.Add(-1);
            }
            List<ListParData> parConfig0 = MakeParData_DO(0, 8, DO_values1_8);
            parListDO1_8.SetParConfig(parConfig0);
            parListDO1_8.ListParValueChanged += new EventHandler<ListParEventArgs>(parListDO1_8_ListParValueChanged);
            List<ListParData> parConfig1 = MakeParData_DO(8, 8, DO_values9_16);
            parListDO9_16.SetParConfig(parConfig1);
            parListDO9_16.ListParValueChanged += new EventHandler<ListParEventArgs>(parListDO9_16_ListParValueChanged);

            // Both caches get 32 null slots, so any index DoIdx + n must stay below 32; a null
            // slot is skipped by every reader here.
            _ioPoints = new List<global::Zalnemex.Protocols.Kf.KFPackets.IOPoint>(32);
            _ioPointsTemp = new List<IOValueTemp>(32);
            for (int index = 0; index < 32; index++)
            {
                _ioPoints.Add(null);
                _ioPointsTemp.Add(null);
            }

            // Without an initialised protocol the timers never start, so the lists keep their
            // initial values and clicks only change the cache.
            if (_KFInit.KFInitialized)
            {
                _KFInit.KFProt.KFReqIOValuesResponse += new EventHandler<global::Zalnemex.Protocols.Kf.KFPackets.KFReqIOValuesEventArgs>(this.SendIOValuesProc);
                commTimer.Start();
                screenTimer.Start();
            }
        }

        /// <summary>
        /// Stopping first and restarting at the end counts the next interval from the end of this
        /// handler; the interval is left at the Windows Forms default of 100 ms.
        /// </summary>
        private void commTimer_Tick(object sender, EventArgs e)
        {
            commTimer.Stop();
            // While a reply is awaited, neither a send nor a new request is made.
            if (_KFInit.KFInitialized && !_waitingForMessage)
            {
                // check if any DO points need sending and send only one per iteration
                bool doSend = false;
                lock (this)
                {
                    for (int index = 0; index < _modPointTypes.DoNum; index++)
                    {
                        // The first changed output wins: with outputs 2 and 5 toggled, output 2
                        // goes this tick and output 5 on a later one.
                        if (_ioPointsTemp[_modPointTypes.DoIdx + index] != null && _ioPointsTemp[_modPointTypes.DoIdx + index].ValueChanged == true)
                        {
                            global::Zalnemex.Protocols.Kf.KFPackets.IOPoint ioPntSend = new global::Zalnemex.Protocols.Kf.KFPackets.IOPoint();
                            ioPntSend.Value = _ioPointsTemp[_modPointTypes.DoIdx + index].Value;
                            ioPntSend.sec = 0;
                            ioPntSend.msec = 0;
                            ioPntSend.flags = 0;
                            ioPntSend.type = 19;
                            List<global::Zalnemex.Protocols.Kf.KFPackets.IOPoint> ioPointList = new List<global::Zalnemex.Protocols.Kf.KFPackets.IOPoint>();
                            ioPointList.Add(ioPntSend);

                            // The slot number splits by 16 into two address parts (slot 35 gives 2
                            // and 3); one point is written at CardStartIndex + DoIdx + channel.
                            if (!_KFInit.KFProt.SendIOValues(_slotNumber / 16, _slotNumber % 16, _modPointTypes.CardStartIndex + _modPointTypes.DoIdx + index, 1, ioPointList))
                            {
                                // On failure the changed flag stays set so the output is retried,
                                // and doSend stays false so a read request goes out this tick
                                // instead.
                                break;   // problem sending - abort
                            }

                            // Clearing the flag only after a successful send keeps the same toggle
                            // from being sent twice.
                            _ioPointsTemp[_modPointTypes.DoIdx + index].ValueChanged = false;
                            doSend = true;
                            break;
                        }
                    }
                }

                // else send a request
                if (!doSend)
                {
                    // Requests DoNum points from CardStartIndex; a false result leaves the next
                    // tick free to send or request again.
                    _waitingForMessage = _KFInit.KFProt.RegIOValues(_slotNumber / 16, _slotNumber % 16, _modPointTypes.CardStartIndex, _modPointTypes.DoNum);
                }
            }
            commTimer.Start();
        }

        /// <summary>
        /// A stored zero or false becomes true, and anything Convert.ToBoolean reads as true
        /// becomes false; commTimer then sends it.
        /// </summary>
        private void parListDO1_8_ListParValueChanged(object sender, ListParEventArgs e)
        {
            int index = e.ParNumber;
            lock (this)
            {
                if (_ioPointsTemp[_modPointTypes.DoIdx + index] != null)
                {
                    _ioPointsTemp[_modPointTypes.DoIdx + index].Value = !Convert.ToBoolean(_ioPointsTemp[_modPointTypes.DoIdx + index].Value);
                    _ioPointsTemp[_modPointTypes.DoIdx + index].ValueChanged = true;
                }
            }
        }

        /// <summary>
        /// Same toggle for the right-hand list, indexing the cache by DoIdx plus the row number the
        /// event reports.
        /// </summary>
        private void parListDO9_16_ListParValueChanged(object sender, ListParEventArgs e)
        {
            int index = e.ParNumber;
            lock (this)
            {
                if (_ioPointsTemp[_modPointTypes.DoIdx + index] != null)
                {
                    _ioPointsTemp[_modPointTypes.DoIdx + index].Value = !Convert.ToBoolean(_ioPointsTemp[_modPointTypes.DoIdx + index].Value);
                    _ioPointsTemp[_modPointTypes.DoIdx + index].ValueChanged = true;
                }
            }
        }

        /// <summary>
        /// Values are copied under the lock, then pushed to the lists outside it; outputs 9 to 16
        /// read slots DoIdx + 8 to DoIdx + 15, so DoIdx must be at most 16.
        /// </summary>
        private void screenTimer_Tick(object sender, EventArgs e)
        {
            screenTimer.Stop();
            int value;
            lock (this)
            {
                for (int index = 0; index < DO_values1_8.Count; index++)
                {
                    // A null point, or one GetInt32Value cannot read, keeps the previous display
                    // value.
                    if (_ioPoints[_modPointTypes.DoIdx + index] != null && _ioPoints[_modPointTypes.DoIdx + index].GetInt32Value(out value))
                    {
                        DO_values1_8[index] = value;
                    }
                }
                for (int index = 0; index < DO_values9_16.Count; index++)
                {
                    if (_ioPoints[_modPointTypes.DoIdx + (index + 8)] != null && _ioPoints[_modPointTypes.DoIdx + (index + 8)].GetInt32Value(out value))
                    {
                        DO_values9_16[index] = value;
                    }
                }
            }

            parListDO1_8.SetParValues(DO_values1_8);
            parListDO9_16.SetParValues(DO_values9_16);
            screenTimer.Start();
        }

        /// <summary>
        /// Release resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Timers stop before handlers are removed so no tick runs mid-disposal; removing a new
            // delegate works because delegates compare by target and method.
            if (disposing)
            {
                screenTimer.Stop();
                commTimer.Stop();
                parListDO1_8.ListParValueChanged -= new EventHandler<ListParEventArgs>(parListDO1_8_ListParValueChanged);
                parListDO9_16.ListParValueChanged -= new EventHandler<ListParEventArgs>(parListDO9_16_ListParValueChanged);
                // Removed only under the same condition it was added.
                if (_KFInit.KFInitialized)
                {
                    _KFInit.KFProt.KFReqIOValuesResponse -= new EventHandler<global::Zalnemex.Protocols.Kf.KFPackets.KFReqIOValuesEventArgs>(this.SendIOValuesProc);
                }
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Generated code. The auto generator wipes this out if it exists.
        /// </summary>
        protected void InitializeComponent()
        {
            this.components = new Container();
            this.groupBox4 = new GroupBox();
            this.parListDO1_8 = new ParamList();
            this.parListDO9_16 = new ParamList();
            this.groupBox3 = new GroupBox();
            this.label1 = new Label();
            this.commTimer = new Timer(this.components);
            this.screenTimer = new Timer(this.components);
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.SuspendLayout();
            //
            // groupBox4
            //
            this.groupBox4.Controls.Add(this.parListDO1_8);
            this.groupBox4.Controls.Add(this.parListDO9_16);
            this.groupBox4.Location = new Point(10, 10);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new Size(365, 273);
            this.groupBox4.TabIndex = 8;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Digital Outputs";
            this.groupBox4.UseCompatibleTextRendering = true;
            //
            // parListDO1_8
            //
            this.parListDO1_8.Location = new Point(17, 20);
            this.parListDO1_8.Name = "parListDO1_8";
            this.parListDO1_8.Size = new Size(153, 240);
            this.parListDO1_8.TabIndex = 1;
            //
            // parListDO9_16
            //
            this.parListDO9_16.Location = new Point(211, 20);
            this.parListDO9_16.Name = "parListDO9_16";
            this.parListDO9_16.Size = new Size(150, 240);
            this.parListDO9_16.TabIndex = 2;
            //
            // groupBox3
            //
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Location = new Point(10, 290);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(365, 80);
            this.groupBox3.TabIndex = 7;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Description";
            //
            // label1
            //
            this.label1.Location = new Point(14, 29);
            this.label1.Name = "label1";
            this.label1.Size = new Size(345, 31);
            this.label1.TabIndex = 1;
            this.label1.Text = "Displays real time values from the module and allows manual override.  Press the appropriate channel button to toggle output state.";
            //
            // commTimer
            //
            this.commTimer.Tick += new EventHandler(this.commTimer_Tick);
            // 
            // screenTimer
            // 
            this.screenTimer.Interval = 200;
            this.screenTimer.Tick += new EventHandler(this.screenTimer_Tick);
            //
            // tabControl1
            //
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Location = new Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(394, 408);
            this.tabControl1.TabIndex = 9;
            //
            // tabPage1
            //
            this.tabPage1.Controls.Add(this.groupBox4);
            this.tabPage1.Controls.Add(this.groupBox3);
            this.tabPage1.Location = new Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new Size(386, 382);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Status";
            this.tabPage1.UseVisualStyleBackColor = true;
            //
            // DiagCtrl_DO5
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "DiagCtrl_DO_2_5";
            this.Size = new Size(394, 408);
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Display values for outputs 1 to 8, updated in place by screenTimer and handed to
        /// parListDO1_8.
        /// </summary>
        private List<Int32> DO_values1_8;
        private List<Int32> DO_values9_16;

        private Timer commTimer;
        private IContainer components;
        private GroupBox groupBox3;
        private GroupBox groupBox4;
        private Label label1;
        private ParamList parListDO1_8;
        private ParamList parListDO9_16;
        private Timer screenTimer;
        private TabControl tabControl1;
        private TabPage tabPage1;
    }
}
