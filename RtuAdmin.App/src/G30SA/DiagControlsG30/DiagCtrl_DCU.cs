/*
 * Polls one module slot's I/O points over the Kingfisher protocol and shows them as power status
 * images, a manual output button and a chart. Two WinForms timers drive it. On each tick,
 * commTimer either sends at most one pending output change or asks for all of the card's point
 * values. screenTimer copies the latest values held in _ioPoints into local lists and pushes them
 * to the views. A button press flips a cached output in _ioPointsTemp and flags it for the next
 * comm tick; all three handlers share these point lists under lock(this).
 */
#region Imports

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.KFPackets;
using RtuAdmin.App.DiagControls;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Modules;

#endregion


namespace RtuAdmin.App.G30SA.DiagControlsG30
{
    public class DiagCtrl_DCU : DiagCtrl
    {
        #region Private fields
        /// <summary>
        /// Chart values in the order VSup, ISrc, Temp, read from analog points AiIdx, AiIdx + 1 and
        /// AiIdx + 3.
        /// </summary>
        private List<double> AI_AO_values;
        /// <summary>
        /// Single entry for the manual button, read back from output point DoIdx + 2.
        /// </summary>
        private List<Int32> ManualDO_values;
        /// <summary>
        /// Two entries for the power list, read from digital inputs DiIdx and DiIdx + 1.
        /// </summary>
        private List<Int32> PowerDI_values;
        private System.Windows.Forms.Timer commTimer;
        private IContainer components;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private GroupBox groupBox5;
        private Label label2;
        private ParamList parListManual;
        private ParamList parListPower;
        private ParamChart paramChart1;
        private System.Windows.Forms.Timer screenTimer;
        private TabControl tabControl1;
        private TabPage tabPage2;
        #endregion


        #region Construction and Destruction

        /// <summary>
        /// InitializeComponent must run first because CustomInitialize configures the controls it
        /// creates and starts its timers.
        /// </summary>
        public DiagCtrl_DCU(KfInitialiser kfInit, int slotNumber, ModulePoints modPointTypes, Module mod) : base(kfInit, slotNumber, modPointTypes, mod)
        {
            // Required for Windows Form Designer support
            InitializeComponent();

            // Do extra initialising
            CustomInitialize();
        }

        #endregion


        #region Private methods

        private void CustomInitialize()
        {
            // Initialize PowerDI param list
            PowerDI_values = new List<Int32>();
            // The -1 placeholders map to empty text in the value maps below until the first screen
            // tick overwrites them.
            PowerDI_values.Add(-1);
            PowerDI_values.Add(-1);

            List<ListParData> powerConfigList = new List<ListParData>();
            Dictionary<int, string> dcOutputValueMap = new Dictionary<int, string>();
            dcOutputValueMap.Add(0, "OFF");
            dcOutputValueMap.Add(1, "OK");
            dcOutputValueMap.Add(-1, "");
            powerConfigList.Add(
                new ListParData(0, ListParType.LabelImageText, "DC Output", -1, dcOutputValueMap));

            Dictionary<int, string> dcAuxValueMap = new Dictionary<int, string>();
            dcAuxValueMap.Add(0, "OFF");
            dcAuxValueMap.Add(1, "OK");
            dcAuxValueMap.Add(-1, "");
            powerConfigList.Add(
                new ListParData(1, ListParType.LabelImageText, "DC Aux Stat", -1, dcAuxValueMap));

            parListPower.SetParConfig(powerConfigList);

            // Initialize ManualDO param list
            ManualDO_values = new List<Int32>();
            ManualDO_values.Add(-1);

            List<ListParData> manualConfigList = new List<ListParData>();
            Dictionary<int, string> auxDcValueMap = new Dictionary<int, string>();
            auxDcValueMap.Add(0, "OFF");
            auxDcValueMap.Add(1, "ON");
            auxDcValueMap.Add(-1, "");
            // The parameter number 2 is also the offset from DoIdx used by the value-changed
            // handler, so this button toggles output DoIdx + 2, the same point the screen tick
            // reads back.
            manualConfigList.Add(
                new ListParData(2, ListParType.ButtonImageText, "Aux DC", -1, auxDcValueMap));
            parListManual.SetParConfig(manualConfigList);
            parListManual.ListParValueChanged += new EventHandler<ListParEventArgs>(parListManual_ListParValueChanged);

            // Initialize AI param list
            AI_AO_values = new List<double>();
            AI_AO_values.Add(0);
            AI_AO_values.Add(0);
            AI_AO_values.Add(0);

            List<ChartSettings> chartConfigList = new List<ChartSettings>();
            chartConfigList.Add(new ChartSettings(
                "VSup", "Volts", 0d, 0, 32, ParAlgorithm.DivideBy1000, false, 1, 0.5));
            chartConfigList.Add(new ChartSettings(
                "ISrc", "Amps", 0d, -4, 4, ParAlgorithm.DivideBy1000, false, 2, 0.05));
            chartConfigList.Add(new ChartSettings(
                "Temp", "Deg C", 0d, -20, 80, ParAlgorithm.DivideBy100, false, 1, 0.5));
            paramChart1.SetParConfig(chartConfigList, true, true);

            // Initialize variables
            _ioPoints = new List<IOPoint>(32);
            _ioPointsTemp = new List<IOValueTemp>(32);
            // Fills 32 null slots so points can be read and written by index; null means no value
            // is known yet, and every handler checks for it before use.
            for (Int32 idx = 0; idx < 32; idx++)
            {
                _ioPoints.Add(null);
                _ioPointsTemp.Add(null);
            }

            // Add event handlers
            if (_KFInit.KFInitialized)
            {
                // The response subscription and both timers are set up only if the protocol is
                // already initialized here; otherwise the panel keeps its placeholder values.
                _KFInit.KFProt.KFReqIOValuesResponse += new EventHandler<KFReqIOValuesEventArgs>(SendIOValuesProc);
                commTimer.Start();
                screenTimer.Start();
            }
        }


        private void commTimer_Tick(object sender, EventArgs e)
        {
            // Stopping at entry and restarting at exit keeps a slow send or request from
            // overlapping the next tick.
            commTimer.Stop();

            // Nothing is sent or requested while an earlier request is still outstanding.
            if (_KFInit.KFInitialized && !_waitingForMessage)
            {
                bool valuesSent = false;
                lock (this)
                {
                    // Outputs are scanned in order, and only the first flagged one is sent. The
                    // slot is split into slot / 16 and slot % 16, so slot 35 gives 2 and 3.
                    for (int idx = 0; idx < _modPointTypes.DoNum; idx++)
                    {
                        if (_ioPointsTemp[_modPointTypes.DoIdx + idx] != null &&
                            _ioPointsTemp[_modPointTypes.DoIdx + idx].ValueChanged)
                        {
                            IOPoint tmpIOPoint = new IOPoint();
                            tmpIOPoint.Value = _ioPointsTemp[_modPointTypes.DoIdx + idx].Value;
                            tmpIOPoint.sec = 0;
                            tmpIOPoint.msec = 0;
                            tmpIOPoint.flags = 0;
                            tmpIOPoint.type = 19;

                            List<IOPoint> ioPoints = new List<IOPoint>();

                            ioPoints.Add(tmpIOPoint);
                            // On a failed send the ValueChanged flag stays set, so the same change
                            // is retried on the next tick.
                            if (!_KFInit.KFProt.SendIOValues(
                                _slotNumber / 16, _slotNumber % 16,
                                _modPointTypes.CardStartIndex + _modPointTypes.DoIdx + idx,
                                1, ioPoints))
                                break;

                            _ioPointsTemp[_modPointTypes.DoIdx + idx].ValueChanged = false;
                            valuesSent = true;
                            break;  // only send one change at a time
                        }
                    }
                }
                // Request data values
                if (!valuesSent)
                {
                    // Runs only when nothing was sent, and requests every AI, AO, DI and DO point
                    // from CardStartIndex; the call's result becomes the waiting flag.
                    _waitingForMessage = _KFInit.KFProt.RegIOValues(_slotNumber / 16,
                        _slotNumber % 16, _modPointTypes.CardStartIndex,
                       _modPointTypes.AiNum + _modPointTypes.AoNum + _modPointTypes.DiNum + _modPointTypes.DoNum);
                }
            }

            commTimer.Start();
        }


        /// <summary>
        /// ParNumber is the id given in the manual config list, used as an offset from DoIdx.
        /// </summary>
        private void parListManual_ListParValueChanged(object sender, ListParEventArgs e)
        {
            int paramNumber = (int)e.ParNumber;

            lock (this)
            {
                // Change output value only if value is known
                if (_ioPointsTemp[_modPointTypes.DoIdx + paramNumber] != null)
                {
                    // Toggles the cached value: a nonzero value becomes false and zero becomes
                    // true, and the flag hands it to commTimer.
                    _ioPointsTemp[_modPointTypes.DoIdx + paramNumber].Value =
                        !(Convert.ToBoolean(_ioPointsTemp[_modPointTypes.DoIdx + paramNumber].Value));
                    _ioPointsTemp[_modPointTypes.DoIdx + paramNumber].ValueChanged = true;
                }
            }
        }


        /// <summary>
        /// Copies values under the lock and updates the views outside it. An entry keeps its
        /// previous value when its point is null or fails to convert.
        /// </summary>
        private void screenTimer_Tick(object sender, EventArgs e)
        {
            screenTimer.Stop();

            Int32 intVal;
            Double dblVal;

            lock (this)
            {
                if (_ioPoints[_modPointTypes.DiIdx] != null &&
                    _ioPoints[_modPointTypes.DiIdx].GetInt32Value(out intVal))
                    PowerDI_values[0] = intVal;

                if (_ioPoints[_modPointTypes.DiIdx + 1] != null &&
                    _ioPoints[_modPointTypes.DiIdx + 1].GetInt32Value(out intVal))
                    PowerDI_values[1] = intVal;

                if (_ioPoints[_modPointTypes.DoIdx + 2] != null &&
                    _ioPoints[_modPointTypes.DoIdx + 2].GetInt32Value(out intVal))
                    ManualDO_values[0] = intVal;

                if (_ioPoints[_modPointTypes.AiIdx] != null &&
                    _ioPoints[_modPointTypes.AiIdx].GetFloatValue(out dblVal))
                    AI_AO_values[0] = dblVal;

                if (_ioPoints[_modPointTypes.AiIdx + 1] != null &&
                    _ioPoints[_modPointTypes.AiIdx + 1].GetFloatValue(out dblVal))
                    AI_AO_values[1] = dblVal;

                // The third chart value comes from AiIdx + 3, not AiIdx + 2.
                if (_ioPoints[_modPointTypes.AiIdx + 3] != null &&
                    _ioPoints[_modPointTypes.AiIdx + 3].GetFloatValue(out dblVal))
                    AI_AO_values[2] = dblVal;
            }

            // Update views
            parListPower.SetParValues(PowerDI_values);
            parListManual.SetParValues(ManualDO_values);
            paramChart1.SetValues(AI_AO_values);

            screenTimer.Start();
        }


        /// <summary>
        /// The timers are stopped first so no tick runs against controls being disposed. Removing a
        /// new delegate instance works because delegates compare equal by target and method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                screenTimer.Stop();
                commTimer.Stop();
                parListManual.ListParValueChanged -= new EventHandler<ListParEventArgs>(parListManual_ListParValueChanged);
                if (_KFInit.KFInitialized)
                {
                    _KFInit.KFProt.KFReqIOValuesResponse -= new EventHandler<KFReqIOValuesEventArgs>(SendIOValuesProc);
                }
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion


        #region Windows Forms generated Code

        /// <summary>
        /// screenTimer refreshes every 200 ms, and commTimer keeps the WinForms default interval of
        /// 100 ms. Neither timer starts here; CustomInitialize starts them.
        /// </summary>
        protected void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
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
            this.paramChart1.Location = new System.Drawing.Point(4, 17);
            this.paramChart1.Name = "paramChart1";
            this.paramChart1.Size = new System.Drawing.Size(186, 277);
            this.paramChart1.TabIndex = 1;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.parListPower);
            this.groupBox1.Location = new System.Drawing.Point(10, 10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(160, 85);
            this.groupBox1.TabIndex = 15;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Power Supply";
            // 
            // parListPower
            // 
            this.parListPower.Location = new System.Drawing.Point(8, 20);
            this.parListPower.Name = "parListPower";
            this.parListPower.Size = new System.Drawing.Size(146, 62);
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
            this.label2.Text = "Displays real time values from the module and allows manual override.  Press the " +
    "appropriate channel button to toggle output state.";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.parListManual);
            this.groupBox3.Location = new System.Drawing.Point(10, 105);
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
            // DiagCtrl_DCU
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "DiagCtrl_DCU";
            this.Size = new System.Drawing.Size(394, 408);
            this.tabControl1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
