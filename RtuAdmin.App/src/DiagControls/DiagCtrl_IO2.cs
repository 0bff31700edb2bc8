/*
 * Shows eight digital inputs and eight digital outputs of one module slot and lets the user toggle
 * the outputs. CustomInitialize builds an input list and an output list and fills two 32-entry
 * point caches with nulls. Only when the protocol is initialised does it subscribe to I/O-value
 * responses and start the timers. commTimer sends one pending output change or, when none is
 * pending, requests all analogue and digital points of the card; screenTimer copies cached values
 * into both lists. Only the output list reacts to clicks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalnemex.Protocols.Kf.Kingfisher;

namespace RtuAdmin.App.DiagControls
{
    public class DiagCtrl_IO2 : DiagCtrl
    {
        public DiagCtrl_IO2(KfInitialiser kfInit, int slotNumber, RtuAdmin.App.Framework.ModulePoints modPointTypes, RtuAdmin.App.Modules.Module mod) :
            base(kfInit, slotNumber, modPointTypes, mod)
        {
            // Must run first, since CustomInitialize uses the lists and timers created here.
            InitializeComponent();
            CustomInitialize();
        }

        private void CustomInitialize()
        {
            // Eight display values per list, each -1 until an integer is read for that channel.
            DI_values = new List<Int32>();
            DO_values = new List<Int32>();
            for (int index = 0; index < 8; index++)
            {
                DI_values.Add(-1);
                DO_values.Add(-1);
            }
            List<ListParData> parConfig0 = MakeParData_DI(0, 8, DI_values);
            parListDI.SetParConfig(parConfig0);
            List<ListParData> parConfig1 = MakeParData_DO(0, 8, DO_values);
            parListDO.SetParConfig(parConfig1);
            parListDO.ListParValueChanged += new EventHandler<ListParEventArgs>(parListDO_ListParValueChanged);

            // Every DiIdx + n and DoIdx + n used here must stay below these 32 null-filled slots.
            _ioPoints = new List<global::Zalnemex.Protocols.Kf.KFPackets.IOPoint>(32);
            _ioPointsTemp = new List<IOValueTemp>(32);
            for (int index = 0; index < 32; index++)
            {
                _ioPoints.Add(null);
                _ioPointsTemp.Add(null);
            }

            // Without an initialised protocol the timers never start and the display stays at -1.
            if (_KFInit.KFInitialized)
            {
                _KFInit.KFProt.KFReqIOValuesResponse += new EventHandler<global::Zalnemex.Protocols.Kf.KFPackets.KFReqIOValuesEventArgs>(this.SendIOValuesProc);
                commTimer.Start();
                screenTimer.Start();
            }
        }


        /// <summary>
        /// Stopping first and restarting last counts the next interval from the end of this
        /// handler; the default interval of 100 ms applies.
        /// </summary>
        private void commTimer_Tick(object sender, EventArgs e)
        {
            commTimer.Stop();
            if (_KFInit.KFInitialized && !_waitingForMessage)
            {
                // check if any DO points need sending and send only one per iteration
                bool doSend = false;
                lock (this)
                {
                    // Only the first changed output is sent per tick; others wait for later ticks.
                    for (int index = 0; index < _modPointTypes.DoNum; index++)
                    {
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

                            // Slot 35, for example, splits into address parts 2 and 3; one point
                            // goes to CardStartIndex + DoIdx + channel.
                            if (!_KFInit.KFProt.SendIOValues(_slotNumber / 16, _slotNumber % 16, _modPointTypes.CardStartIndex + _modPointTypes.DoIdx + index, 1, ioPointList))
                            {
                                // The changed flag stays set for a retry, and doSend stays false
                                // so a read request is sent instead.
                                break;   // problem sending - abort
                            }

                            _ioPointsTemp[_modPointTypes.DoIdx + index].ValueChanged = false;
                            doSend = true;
                            break;
                        }
                    }
                }

                // else send a request
                if (!doSend)
                {
                    // The count sums all four point kinds, e.g. 0 + 0 + 8 + 8 = 16 points from
                    // CardStartIndex, so inputs and outputs are refreshed together.
                    _waitingForMessage = _KFInit.KFProt.RegIOValues(_slotNumber / 16, _slotNumber % 16, _modPointTypes.CardStartIndex, _modPointTypes.AiNum + _modPointTypes.AoNum + _modPointTypes.DiNum + _modPointTypes.DoNum);
                }
            }
            commTimer.Start();
        }

        /// <summary>
        /// A stored zero or false becomes true and any true value becomes false; a null cache entry
        /// ignores the click.
        /// </summary>
        private void parListDO_ListParValueChanged(object sender, ListParEventArgs e)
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
        /// Inputs read slots DiIdx to DiIdx + 7 and outputs DoIdx to DoIdx + 7; a null or
        /// unreadable point keeps its previous display value.
        /// </summary>
        private void screenTimer_Tick(object sender, EventArgs e)
        {
            screenTimer.Stop();
            int value;
            lock (this)
            {
                for (int index = 0; index < DI_values.Count; index++)
                {
                    if (_ioPoints[_modPointTypes.DiIdx + index] != null && _ioPoints[_modPointTypes.DiIdx + index].GetInt32Value(out value))
                    {
                        DI_values[index] = value;
                    }
                }
                for (int index = 0; index < DO_values.Count; index++)
                {
                    if (_ioPoints[_modPointTypes.DoIdx + index] != null && _ioPoints[_modPointTypes.DoIdx + index].GetInt32Value(out value))
                    {
                        DO_values[index] = value;
                    }
                }
            }

            parListDI.SetParValues(DI_values);
            parListDO.SetParValues(DO_values);
            screenTimer.Start();
        }

        /// <summary>
        /// Release resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Timers stop before unsubscribing so no tick runs during disposal; the response
            // handler is removed only if it was added.
            if (disposing)
            {
                screenTimer.Stop();
                commTimer.Stop();
                parListDO.ListParValueChanged -= new EventHandler<ListParEventArgs>(parListDO_ListParValueChanged);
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
            this.parListDI = new ParamList();
            this.groupBox3 = new GroupBox();
            this.label1 = new Label();
            this.groupBox1 = new GroupBox();
            this.parListDO = new ParamList();
            this.commTimer = new Timer(this.components);
            this.screenTimer = new Timer(this.components);
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.SuspendLayout();
            //
            // groupBox4
            //
            this.groupBox4.Controls.Add(this.parListDI);
            this.groupBox4.Location = new Point(10, 10);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new Size(175, 273);
            this.groupBox4.TabIndex = 10;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Digital Inputs";
            //
            // parListDI
            //
            this.parListDI.Location = new Point(17, 20);
            this.parListDI.Name = "parListDI";
            this.parListDI.Size = new Size(153, 240);
            this.parListDI.TabIndex = 1;
            //
            // groupBox3
            //
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Location = new Point(10, 290);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(365, 80);
            this.groupBox3.TabIndex = 9;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Description";
            //
            // label1
            //
            this.label1.Location = new Point(14, 27);
            this.label1.Name = "label1";
            this.label1.Size = new Size(345, 31);
            this.label1.TabIndex = 1;
            this.label1.Text = "Displays real time values from the module and allows manual override.  Press the appropriate channel button to toggle output state.";
            //
            // groupBox1
            //
            this.groupBox1.Controls.Add(this.parListDO);
            this.groupBox1.Location = new Point(199, 10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(175, 273);
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Digital Outputs";
            //
            // parListDO
            //
            this.parListDO.Location = new Point(17, 20);
            this.parListDO.Name = "parListDO";
            this.parListDO.Size = new Size(153, 240);
            this.parListDO.TabIndex = 1;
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
            this.tabControl1.TabIndex = 12;
            //
            // tabPage1
            //
            this.tabPage1.Controls.Add(this.groupBox4);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Controls.Add(this.groupBox3);
            this.tabPage1.Location = new Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new Size(386, 382);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Status";
            this.tabPage1.UseVisualStyleBackColor = true;
            //
            // DiagCtrl_IO2
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "DiagCtrl_IO_2";
            this.Size = new Size(394, 408);
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.ResumeLayout(false);

        }


        /// <summary>
        /// Display values for the input list, updated in place by screenTimer.
        /// </summary>
        private List<Int32> DI_values;
        private List<Int32> DO_values;
        private Timer commTimer;
        private IContainer components;
        private GroupBox groupBox1;
        private GroupBox groupBox3;
        private GroupBox groupBox4;
        private Label label1;
        private ParamList parListDI;
        private ParamList parListDO;
        private Timer screenTimer;
        private TabControl tabControl1;
        private TabPage tabPage1;
    }
}
