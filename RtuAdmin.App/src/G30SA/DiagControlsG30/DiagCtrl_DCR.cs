/*
 * A Windows Forms diagnostic control for one module slot. It shows three digital inputs as power
 * status, one toggleable output, and three analog readings on a chart. A comm timer either sends
 * one pending output change per tick or, if none is pending, requests all of the module's IO
 * values. A separate 200 ms screen timer copies readings from _ioPoints into local lists under the
 * same lock and pushes them into the display controls. Button presses only flip and flag a cached
 * output value, which the comm timer later sends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Protocols.Kf.Kingfisher;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Modules;
using RtuAdmin.App.DiagControls;

namespace RtuAdmin.App.G30SA.DiagControlsG30
{
    public class DiagCtrl_DCR : DiagCtrl
    {
        
        /// <summary>
        /// Readings for DC Output, DC Aux Stat and Power Input, in list order, taken from the DI
        /// points at DiIdx, DiIdx + 1 and DiIdx + 2.
        /// </summary>
        List<Int32> PowerDI_values;     // DI values

        /// <summary>
        /// Single entry for the Aux DC button, filled from the DO point at DoIdx + 2.
        /// </summary>
        List<Int32> ManualDO_values;      // DO values

        /// <summary>
        /// VSup, ISrc and Temp in chart order, filled from the AI points at offsets 0, 1 and 3.
        /// </summary>
        List<Double> AI_AO_values;        // AI & AO values


        public DiagCtrl_DCR(KfInitialiser kfInit, Int32 slotNumber, ModulePoints modPointTypes, Module mod)
            : base(kfInit, slotNumber, modPointTypes, mod)
        {
            // Must run before CustomInitialize, which configures the lists, chart and timers
            // created here.
            InitializeComponent();
            CustomInitialize();
        }

        #region handle control events.

        void CustomInitialize()
        {
            // Power Page
            PowerDI_values = new List<int>();
            // -1 maps to the empty label in each dictionary, so a row stays blank until a first
            // reading arrives.
            PowerDI_values.Add(-1);
            PowerDI_values.Add(-1);
            PowerDI_values.Add(-1);

            var lpdPower = new List<ListParData>();
            lpdPower.Add(new ListParData(0, ListParType.LabelImageText, "DC Output", -1, new Dictionary<Int32, string> { { 0, "OFF" }, { 1, "OK" }, { -1, "" } }));
            lpdPower.Add(new ListParData(1, ListParType.LabelImageText, "DC Aux Stat", -1, new Dictionary<Int32, string> { { 0, "OFF" }, { 1, "OK" }, { -1, "" } }));
            lpdPower.Add(new ListParData(2, ListParType.LabelImageText, "Power Input", -1, new Dictionary<Int32, string> { { 0, "OFF" }, { 1, "ON" }, { -1, "" } }));
            parListPower.SetParConfig(lpdPower);

            // Manual Control
            ManualDO_values = new List<int>();
            ManualDO_values.Add(-1);

            var lpdManual = new List<ListParData>();
            // The handler adds e.ParNumber to DoIdx, and the screen timer reads the button state
            // back from DoIdx + 2.
            lpdManual.Add(new ListParData(2, ListParType.ButtonImageText, "Aux DC", -1, new Dictionary<Int32, string> { { 0, "OFF" }, { 1, "ON" }, { -1, "" } }));
            parListManual.SetParConfig(lpdManual);
            // Detached again in Dispose.
            parListManual.ListParValueChanged += new EventHandler<ListParEventArgs>(parListManual_ListParValueChanged);

            // Status Page
            AI_AO_values = new List<Double>();
            AI_AO_values.Add(0);
            AI_AO_values.Add(0);
            AI_AO_values.Add(0);

            var chartSettings = new List<ChartSettings>();    
            // The order of these entries must match the order of AI_AO_values.
            chartSettings.Add(new ChartSettings("VSup", "Volts", 0, 0, 32, ParAlgorithm.DivideBy1000, false, 1, 0.5));
            chartSettings.Add(new ChartSettings("ISrc", "Amps", 0, -4, 4, ParAlgorithm.DivideBy1000, false, 2, 0.05));
            chartSettings.Add(new ChartSettings("Temp", "Deg C", 0, -20, 80, ParAlgorithm.DivideBy100, false, 1, 0.5));            
            paramChart1.SetParConfig(chartSettings, true, true);             
                
            // set up the list
            _ioPoints = new List<IOPoint>(32);
            _ioPointsTemp = new List<IOValueTemp>(32);
            // Pre-fills 32 null slots so that offsets such as DoIdx + i or AiIdx + 3 can be
            // indexed directly; a slot stays null until it is filled.
            for (int i = 0; i < 32; i++)
            {
                _ioPoints.Add(null);
                _ioPointsTemp.Add(null);
            }

            // Checked only once; if the protocol is not initialised at construction, no response
            // handler is hooked and neither timer ever starts.
            if (_KFInit.KFInitialized)
            {
                // config event
                _KFInit.KFProt.KFReqIOValuesResponse += new EventHandler<KFReqIOValuesEventArgs>(SendIOValuesProc);

                //start the communication timer thread
                commTimer.Start();
                screenTimer.Start();
            }
        }

        private void commTimer_Tick(object sender, EventArgs e)
        {
            // Stopped here and restarted at the end, so a slow send or request cannot overlap the
            // next tick.
            commTimer.Stop();

            // Skips the tick while a request made by an earlier tick is still awaited.
            if (_KFInit.KFInitialized && !_waitingForMessage)
            {
                Boolean found = false;
                lock (this)    // serialise access
                {
                    // Scans the DO points in order; only the first flagged one is handled per
                    // tick.
                    for (Int32 i = 0; i < _modPointTypes.DoNum; i++)
                    {
                        if (_ioPointsTemp[_modPointTypes.DoIdx + i] != null && _ioPointsTemp[_modPointTypes.DoIdx + i].ValueChanged)
                        {
                            // prepare the message
                            IOPoint ipoint = new IOPoint();
                            ipoint.Value = _ioPointsTemp[_modPointTypes.DoIdx + i].Value;
                            ipoint.sec = 0;
                            ipoint.msec = 0;
                            ipoint.flags = 0;
                            ipoint.type = 19;
                            var ipoints = new List<IOPoint>();
                            ipoints.Add(ipoint);
                            
                            // send to slot
                            if (_KFInit.KFProt.SendIOValues(_slotNumber / 16, _slotNumber % 16, _modPointTypes.CardStartIndex + _modPointTypes.DoIdx + i, 1, ipoints))
                            {
                                // The flag is cleared only on a successful send, so a failed send
                                // is retried on a later tick.
                                _ioPointsTemp[_modPointTypes.DoIdx + i].ValueChanged = false;   // mark it as done
                                found = true;
                            }
                            // Also breaks when the send fails, leaving found false, so this tick
                            // falls through to a full value request.
                            break;  // only one per timer-tick
                        }
                    }
                }
                if (!found)
                {
                    // The slot number is split into two parts, e.g. slot 35 gives 35 / 16 = 2 and
                    // 35 % 16 = 3, and the request covers AI + AO + DI + DO points from
                    // CardStartIndex. The result becomes the waiting flag.
                    _waitingForMessage = _KFInit.KFProt.RegIOValues(_slotNumber / 16, _slotNumber % 16,
                                                    _modPointTypes.CardStartIndex,
                                                    _modPointTypes.AiNum + _modPointTypes.AoNum + _modPointTypes.DiNum + _modPointTypes.DoNum);
                }
            }
            commTimer.Start();
        }

        void parListManual_ListParValueChanged(object sender, ListParEventArgs e)
        {
            // ParNumber is used as an offset from DoIdx.
            Int32 index = e.ParNumber;
            lock (this)    // serialise access
            {
                // A press made before that point has been populated is ignored.
                if (_ioPointsTemp[_modPointTypes.DoIdx + index] != null)
                {
                    // Toggles the value: anything that converts to true becomes false, otherwise
                    // true.
                    _ioPointsTemp[_modPointTypes.DoIdx + index].Value = Convert.ToBoolean(_ioPointsTemp[_modPointTypes.DoIdx + index].Value) ? false : true;
                    // Picked up and sent by a later commTimer tick.
                    _ioPointsTemp[_modPointTypes.DoIdx + index].ValueChanged = true;
                }
            } 
        }

        void screenTimer_Tick(object sender, EventArgs e)
        {
            // Same stop/restart pattern as commTimer, so a redraw never overlaps the next tick.
            screenTimer.Stop();
            int iVal;
            double dVal;

            lock (this)    // serialise access
            {
                // Each read is guarded, so a null point or a failed conversion keeps the value
                // shown last.
                if (_ioPoints[_modPointTypes.DiIdx] != null
                    && _ioPoints[_modPointTypes.DiIdx].GetInt32Value(out iVal))
                {
                    PowerDI_values[0] = iVal;
                }
                if (_ioPoints[_modPointTypes.DiIdx + 1] != null
                    && _ioPoints[_modPointTypes.DiIdx + 1].GetInt32Value(out iVal))
                {
                    PowerDI_values[1] = iVal;
                }
                if (_ioPoints[_modPointTypes.DiIdx + 2] != null
                    && _ioPoints[_modPointTypes.DiIdx + 2].GetInt32Value(out iVal))
                {
                    PowerDI_values[2] = iVal;
                }
                // This is the same DO point the Aux DC button toggles, so the button shows the
                // state read back from the module.
                if (_ioPoints[_modPointTypes.DoIdx + 2] != null
                    && _ioPoints[_modPointTypes.DoIdx + 2].GetInt32Value(out iVal))
                {
                    ManualDO_values[0] = iVal;
                }
                if (_ioPoints[_modPointTypes.AiIdx] != null
                    && _ioPoints[_modPointTypes.AiIdx].GetFloatValue(out dVal))
                {
                    AI_AO_values[0] = dVal;
                }
                if (_ioPoints[_modPointTypes.AiIdx + 1] != null
                    && _ioPoints[_modPointTypes.AiIdx + 1].GetFloatValue(out dVal))
                {
                    AI_AO_values[1] = dVal;
                }                
                // Temp is read from AI offset 3, not 2.
                if (_ioPoints[_modPointTypes.AiIdx + 3] != null
                    && _ioPoints[_modPointTypes.AiIdx + 3].GetFloatValue(out dVal))
                {
                    AI_AO_values[2] = dVal;
                } 
            }
            // This gets called here rather than from within values-changed event in order to syncronise with timer.
            parListPower.SetParValues(PowerDI_values);
            // These calls run on the UI thread, outside the lock, and pass the shared list objects
            // themselves.
            parListManual.SetParValues(ManualDO_values);
            paramChart1.SetValues(AI_AO_values);
            screenTimer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Timers stop first so no tick runs while the handlers are being detached.
                screenTimer.Stop();
                commTimer.Stop();

                parListManual.ListParValueChanged -= parListManual_ListParValueChanged;

                // Mirrors the constructor's condition. Removing a new delegate works because
                // delegates compare equal by target and method.
                if (_KFInit.KFInitialized)
                {
                    // de-conf the event
                    _KFInit.KFProt.KFReqIOValuesResponse -= new EventHandler<KFReqIOValuesEventArgs>(SendIOValuesProc);
                }

            }

            // components owns both timers.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        protected void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.paramChart1 = new ParamChart();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.parListPower = new ParamList();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.parListManual = new ParamList();
            this.commTimer = new System.Windows.Forms.Timer(this.components);
            this.screenTimer = new System.Windows.Forms.Timer(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(394, 408);
            this.tabControl1.TabIndex = 16;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.groupBox5);
            this.tabPage2.Controls.Add(this.groupBox1);
            this.tabPage2.Controls.Add(this.groupBox2);
            this.tabPage2.Controls.Add(this.groupBox3);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(386, 382);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Status";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.paramChart1);
            this.groupBox5.Location = new System.Drawing.Point(179, 10);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(196, 301);
            this.groupBox5.TabIndex = 17;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Parameters";
            // 
            // paramChart1
            // 
            this.paramChart1.Location = new System.Drawing.Point(3, 17);
            this.paramChart1.Name = "paramChart1";
            this.paramChart1.Size = new System.Drawing.Size(187, 277);
            this.paramChart1.TabIndex = 1;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.parListPower);
            this.groupBox1.Location = new System.Drawing.Point(10, 10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(160, 110);
            this.groupBox1.TabIndex = 15;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Power Supply";
            // 
            // parListPower
            // 
            this.parListPower.Location = new System.Drawing.Point(8, 18);
            this.parListPower.Name = "parListPower";
            this.parListPower.Size = new System.Drawing.Size(152, 86);
            this.parListPower.TabIndex = 0;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Location = new System.Drawing.Point(10, 317);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(365, 53);
            this.groupBox2.TabIndex = 14;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Description";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(16, 17);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(345, 31);
            this.label2.TabIndex = 1;
            this.label2.Text = "Displays real time values from the module and allows manual override.  Press the a" +
    "ppropriate channel button to toggle output state.";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.parListManual);
            this.groupBox3.Location = new System.Drawing.Point(10, 127);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(160, 60);
            this.groupBox3.TabIndex = 16;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Manual Control";
            // 
            // parListManual
            // 
            this.parListManual.Location = new System.Drawing.Point(8, 23);
            this.parListManual.Name = "parListManual";
            this.parListManual.Size = new System.Drawing.Size(146, 52);
            this.parListManual.TabIndex = 1;
            // 
            // commTimer
            // 
            this.commTimer.Tick += new System.EventHandler(this.commTimer_Tick);
            // 
            // screenTimer
            // 
            this.screenTimer.Interval = 200;
            this.screenTimer.Tick += new System.EventHandler(this.screenTimer_Tick);
            // 
            // DiagCtrl_DCR
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "DiagCtrl_DCR";
            this.Size = new System.Drawing.Size(394, 408);
            this.tabControl1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private IContainer components;
        private TabControl tabControl1;
        private TabPage tabPage2;
        private GroupBox groupBox1;
        private Label label2;
        /// <summary>
        /// No Interval is set for this timer, so it uses the Windows Forms default of 100 ms.
        /// </summary>
        private Timer commTimer;
        private GroupBox groupBox3;
        private ParamList parListPower;
        private ParamList parListManual;
        private GroupBox groupBox2;
        private GroupBox groupBox5;
        private ParamChart paramChart1;
        /// <summary>
        /// Interval 200 ms; it drives the screen refresh.
        /// </summary>
        private Timer screenTimer;


        #endregion
    }
}
