/*
 * Shows live status for one module slot and lets the user override three digital outputs. Two
 * WinForms timers drive it. On each tick, commTimer either sends one pending output change or asks
 * the protocol for the module's I/O values, and SendIOValuesProc is subscribed to the responses.
 * Every 200 ms, screenTimer copies _ioPoints into the display lists and pushes them to the
 * parameter lists and chart. Button presses only flag entries in _ioPointsTemp for commTimer to
 * send. Both point lists are shared between these paths under lock(this).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using RtuAdmin;
using RtuAdmin.App.Framework;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.KFPackets;

namespace RtuAdmin.App.DiagControls
{
    public class DiagCtrl_PS21 : DiagCtrl
    {
        /// <summary>
        /// Chart values in ParamChart row order. Each entry starts at -100000, the same value
        /// passed as the third argument to each ChartSettings entry.
        /// </summary>
        private List<double>	AI_AO_values;		// bat v, bat i, sup i, sense temp, module temp
        /// <summary>
        /// Index 0 holds the battery voltage DI and index 1 holds the charge-state code 0–3. Only
        /// these two are written after start-up; entries 2 and 3 keep their initial values.
        /// </summary>
        private List<int>		BatDIDO_values;		// status y/n, low batt y/n
        private List<int>		ManualDO_values;	// manual on/off all three
        private List<int>		PowerDI_values;		// power on, aux fail, temp fail
        /// <summary>
        /// Its Interval is never set, so it runs at the WinForms Timer default of 100 ms.
        /// </summary>
        private Timer			commTimer;
        private IContainer		components;
        private GroupBox		groupBox1;
        private GroupBox		groupBox2;
        private GroupBox		groupBox4;
        private GroupBox		groupBox5;
        private GroupBox		groupBox6;
        private Label			label1;
        private ParamList		parListBat;
        private ParamList		parListManual;
        private ParamList		parListPower;
        private ParamChart		paramChart1;
        private Timer			screenTimer;
        private TabControl		tabControl1;
        private TabPage			tabPage1;

        public DiagCtrl_PS21()
        {
            InitializeComponent();
            CustomInitialize();
        }

        public DiagCtrl_PS21(KfInitialiser kfInit, int slotNumber, ModulePoints modPointTypes, RtuAdmin.App.Modules.Module mod)
           : base(kfInit, slotNumber, modPointTypes, mod)
        {
            InitializeComponent();
            CustomInitialize();
        }

        /// <summary>
        /// Must run after InitializeComponent, because it configures controls created there.
        /// </summary>
        private void CustomInitialize()
        {
            // Set up variables.
            PowerDI_values = new List<int>();
            // The value -1 maps to "" in every two-state dictionary below, so each row stays blank
            // until a real value is read.
            PowerDI_values.Add(-1);
            PowerDI_values.Add(-1);
            PowerDI_values.Add(-1);

            ManualDO_values = new List<int>();
            ManualDO_values.Add(-1);
            ManualDO_values.Add(-1);
            ManualDO_values.Add(-1);

            BatDIDO_values = new List<int>();
            BatDIDO_values.Add(-1);
            // The charge state starts at 0, which parListBat shows as "NONE" because its
            // dictionary has no -1 entry.
            BatDIDO_values.Add(0);
            BatDIDO_values.Add(-1);
            BatDIDO_values.Add(0);

            AI_AO_values = new List<double>();
            AI_AO_values.Add(-100000);
            AI_AO_values.Add(-100000);
            AI_AO_values.Add(-100000);
            AI_AO_values.Add(-100000);
            AI_AO_values.Add(-100000);

            // Set up parameter lists.
            List<ListParData> listdatap = new List<ListParData>();
            Dictionary<int, String> d1 = new Dictionary<int, String>();
            d1.Add(0, "OFF");
            d1.Add(1, "ON");
            d1.Add(-1, "");
            listdatap.Add(new ListParData(0, ListParType.LabelImageText, "Power", -1, d1));
            Dictionary<int, String> d2 = new Dictionary<int, String>();
            d2.Add(0, "NO");
            d2.Add(1, "YES");
            d2.Add(-1, "");
            listdatap.Add(new ListParData(1, ListParType.LabelImageText, "Aux 24V Fail", -1, d2));
            Dictionary<int, String> d3 = new Dictionary<int, String>();
            d3.Add(0, "OK");
            d3.Add(1, "ERR");
            d3.Add(-1, "");
            listdatap.Add(new ListParData(2, ListParType.LabelImageText, "Temp Sensor", -1, d3));
            parListPower.SetParConfig(listdatap);

            List<ListParData> listdatam = new List<ListParData>();
            Dictionary<int, String> d5 = new Dictionary<int, String>();
            d5.Add(0, "AUTO");
            d5.Add(1, "MAN");
            d5.Add(-1, "");
            // The row order here (Control, Radio Pwr, Aux 24V) sets ParNumber 0–2, which
            // parListManual_ListParValueChanged adds to DoIdx.
            listdatam.Add(new ListParData(0, ListParType.ButtonImageText, "Control", -1, d5));
            Dictionary<int, String> d6 = new Dictionary<int, String>();
            d6.Add(0, "ON");
            d6.Add(1, "OFF");
            d6.Add(-1, "");
            listdatam.Add(new ListParData(1, ListParType.ButtonImageText, "Radio Pwr", -1, d6));
            Dictionary<int, String> d7 = new Dictionary<int, String>();
            d7.Add(0, "ON");
            d7.Add(1, "OFF");
            d7.Add(-1, "");
            listdatam.Add(new ListParData(2, ListParType.ButtonImageText, "Aux 24V", -1, d7));
            parListManual.SetParConfig(listdatam);
            parListManual.ListParValueChanged += new EventHandler<ListParEventArgs>(parListManual_ListParValueChanged);

            List<ListParData> listdatab = new List<ListParData>();
            Dictionary<int, String> d10 = new Dictionary<int, String>();
            d10.Add(0, "LOW");
            d10.Add(1, "OK");
            d10.Add(-1, "");
            listdatab.Add(new ListParData(0, ListParType.LabelImageText, "Batt Voltage", -1, d10));
            Dictionary<int, String> d11 = new Dictionary<int, String>();
            d11.Add(0, "NONE");
            d11.Add(1, "FLOAT");
            d11.Add(2, "CHARGE");
            d11.Add(3, "BOOST");
            // Unlike the other rows, this one uses plain text with default 0 and four states,
            // matching the 0–3 code computed in ScreenTimerTick.
            listdatab.Add(new ListParData(1, ListParType.LabelText, "Charge State", 0, d11));
            parListBat.SetParConfig(listdatab);


            // Set up graph.
            List<ChartSettings> paramdata = new List<ChartSettings>();
            // Row order must match AI_AO_values: rows 0–3 come from the first four analog inputs,
            // and the Module row comes from _ioPoints[17].
            paramdata.Add(new ChartSettings("VS", "Volts", -100000, 0, 32, ParAlgorithm.CalcPSVS, false, 1, 0.5));
            paramdata.Add(new ChartSettings("IBat", "Amps", -100000, -5, 5, ParAlgorithm.CalcPSIBut, false, 2, 0.05));
            paramdata.Add(new ChartSettings("ISup", "Amps", -100000, -5, 5, ParAlgorithm.CalcPSISup, false, 2, 0.05));
            paramdata.Add(new ChartSettings("Sens", "Deg C", -100000, -60, 140, ParAlgorithm.CalcPSTemp, false, 1, 0.5));
            paramdata.Add(new ChartSettings("Module", "Deg C", -100000, -60, 140, ParAlgorithm.CalcPSTemp, false, 1, 0.5));
            paramChart1.SetParConfig(paramdata, true, true);

            // Set logical points.
            _ioPoints = new List<IOPoint>(32);

            // Both lists are filled with 32 nulls so indexed reads and writes work before any data
            // arrives. Every access in this class skips null entries.
            _ioPointsTemp = new List<global::Zalnemex.Protocols.Kf.Kingfisher.IOValueTemp>(32);
            for (int i = 0; i < 32; i++)
            {
                _ioPoints.Add(null);
                _ioPointsTemp.Add(null);
            }

            // Get initial values.
            if (_KFInit.KFInitialized)
            {
                _KFInit.KFProt.KFReqIOValuesResponse += new EventHandler<KFReqIOValuesEventArgs>(SendIOValuesProc);
                commTimer.Start();
                screenTimer.Start();
            }
        }

        /// <summary>
        /// Radio Pwr and Aux 24V are enabled only while Control shows MAN (1). Controls.Find
        /// matches the Name property, so this relies on ParamList naming its buttons after their
        /// labels. The [0] index throws if no such button exists.
        /// </summary>
        private void SetManualButtonEnabling()
        {
            bool enable = (parListManual.ParValues[0] == 0);
            Button ControlButton = (Button)parListManual.Controls.Find("Control", true)[0];
            Button RadioButton = (Button)parListManual.Controls.Find("Radio Pwr", true)[0];
            Button AuxButton = (Button)parListManual.Controls.Find("Aux 24V", true)[0];

            RadioButton.Enabled = !enable;
            AuxButton.Enabled = !enable;
        }

        private void commTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped while the tick runs and restarted at the end, so ticks cannot
            // overlap. While _waitingForMessage is true, the tick does nothing but restart the
            // timer.
            commTimer.Stop();
            if (_KFInit.KFInitialized && !_waitingForMessage)
            {
                bool sentMessage = false;
                lock (this)
                {
                    // Look for changed point and send it.
                    for (int i = 0; i < _modPointTypes.DoNum; i++)
                    {
                        // Pending writes take priority over polling. Only the first changed DO
                        // point is sent, so two pending changes need two ticks.
                        if (_ioPointsTemp[_modPointTypes.DoIdx + i] != null && _ioPointsTemp[_modPointTypes.DoIdx + i].ValueChanged == true)
                        {
                            // Prepare one channel.
                            IOPoint pt = new IOPoint();
                            pt.Value = _ioPointsTemp[_modPointTypes.DoIdx + i].Value;
                            pt.sec = 0;
                            pt.msec = 0;
                            pt.flags = 0;
                            pt.type = 19;	// DO
                            List<IOPoint> points = new List<IOPoint>();
                            points.Add(pt);

                            // Send message.
                            if (!_KFInit.KFProt.SendIOValues(_slotNumber / 16, _slotNumber % 16, _modPointTypes.CardStartIndex +
                                _modPointTypes.DoIdx + i, 1, points))
                                break;

                            _ioPointsTemp[_modPointTypes.DoIdx + i].ValueChanged = false;
                            sentMessage = true;
                            break;			// one message per roundtrip
                        }
                    }
                }

                // If no changed points request results.
                if (!sentMessage)
                {
                    // The read covers PLC, AO, DI and DO point counts from CardStartIndex. The
                    // returned flag blocks further ticks until it is cleared.
                    _waitingForMessage = _KFInit.KFProt.RegIOValues(_slotNumber / 16, _slotNumber % 16,
                        _modPointTypes.CardStartIndex, _modPointTypes.GetNumPoints(IoType.Plc) +
                        _modPointTypes.AoNum + _modPointTypes.DiNum + _modPointTypes.DoNum);
                }
            }
            commTimer.Start();
        }

        /// <summary>
        /// Toggles the pending value rather than setting it. The current Value is converted to bool
        /// and negated, so a point at 0 becomes true. commTimer_Tick sends it on a later tick.
        /// </summary>
        void parListManual_ListParValueChanged(object sender, ListParEventArgs e)
        {
            // Change logical values.
            int listNum = e.ParNumber;

            lock (this)
            {
                // A null slot means no value has been received for that output yet, so the press
                // is ignored.
                if (_ioPointsTemp[_modPointTypes.DoIdx + listNum] != null)
                {
                    _ioPointsTemp[_modPointTypes.DoIdx + listNum].Value = !Convert.ToBoolean(_ioPointsTemp[_modPointTypes.DoIdx + listNum].Value);
                    _ioPointsTemp[_modPointTypes.DoIdx + listNum].ValueChanged = true;
                }
            }
        }

        private void ScreenTimerTick(object sender, EventArgs e)
        {
            // Reads the shared point list under the lock, then updates the UI outside it. A null
            // point or a failed GetInt32Value leaves the previous value in place.
            screenTimer.Stop();

            int val;
            lock (this)
            {
                // POWER
                if (_ioPoints[_modPointTypes.DiIdx] != null && _ioPoints[_modPointTypes.DiIdx].GetInt32Value(out val))
                    PowerDI_values[0] = val;

                if (_ioPoints[_modPointTypes.DiIdx + 1] != null && _ioPoints[_modPointTypes.DiIdx + 1].GetInt32Value(out val))
                    PowerDI_values[1] = val;

                // The temperature sensor status comes from DI offset 7, not offset 2. Offsets 2
                // and 4–6 are battery inputs.
                if (_ioPoints[_modPointTypes.DiIdx + 7] != null && _ioPoints[_modPointTypes.DiIdx + 7].GetInt32Value(out val))
                    PowerDI_values[2] = val;

                // BAT
                if (_ioPoints[_modPointTypes.DiIdx + 2] != null && _ioPoints[_modPointTypes.DiIdx + 2].GetInt32Value(out val))
                    BatDIDO_values[0] = val;

                // A missing or unreadable input counts as false, so with no data the charge state
                // resolves to 0.
                bool float1, charge1, boost1;
                if (_ioPoints[_modPointTypes.DiIdx + 4] != null && _ioPoints[_modPointTypes.DiIdx + 4].GetInt32Value(out val))
                    float1 = Convert.ToBoolean(val);
                else
                    float1 = false;

                if (_ioPoints[_modPointTypes.DiIdx + 5] != null && _ioPoints[_modPointTypes.DiIdx + 5].GetInt32Value(out val))
                    charge1 = Convert.ToBoolean(val);
                else
                    charge1 = false;

                if (_ioPoints[_modPointTypes.DiIdx + 6] != null && _ioPoints[_modPointTypes.DiIdx + 6].GetInt32Value(out val))
                    boost1 = Convert.ToBoolean(val);
                else
                    boost1 = false;

                // Float wins over charge, and charge wins over boost. For example, float 0, charge
                // 1 and boost 1 gives 2 (CHARGE).
                if (float1)
                    BatDIDO_values[1] = 1;
                else if (charge1)
                    BatDIDO_values[1] = 2;
                else if (boost1)
                    BatDIDO_values[1] = 3;
                else
                    BatDIDO_values[1] = 0;

                // MANUAL DO
                for (int i = 0; i < ManualDO_values.Count; i++)
                    if (_ioPoints[_modPointTypes.DoIdx + i] != null && _ioPoints[_modPointTypes.DoIdx + i].GetInt32Value(out val))
                        ManualDO_values[i] = val;


                // AI AO
                for (int i = 0; i < 4; i++)
                    if (_ioPoints[_modPointTypes.AiIdx + i] != null && _ioPoints[_modPointTypes.AiIdx + i].GetInt32Value(out val))
                        AI_AO_values[i] = val;

                // This point is read by absolute index 17, not relative to AiIdx.
                if (_ioPoints[17] != null && _ioPoints[17].GetInt32Value(out val))
                    AI_AO_values[4] = val;
            }

            // Set values.
            parListPower.SetParValues(PowerDI_values);
            parListManual.SetParValues(ManualDO_values);
            parListBat.SetParValues(BatDIDO_values);
            paramChart1.SetValues(AI_AO_values);

            // Runs after SetParValues so the enabling follows the Control value just shown.
            SetManualButtonEnabling();

            // Restart timer.
            screenTimer.Start();
        }

        /// <summary>
        /// The timers stop before the handlers are removed, so no tick runs against a detached
        /// control. Removing a newly created delegate works because delegate equality compares
        /// target and method. The protocol event is removed only under the same KFInitialized check
        /// used when it was added.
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

        #region VS generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        protected void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.parListPower = new RtuAdmin.App.ParamList();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.parListManual = new RtuAdmin.App.ParamList();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.parListBat = new RtuAdmin.App.ParamList();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.paramChart1 = new RtuAdmin.App.ParamChart();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.commTimer = new System.Windows.Forms.Timer(this.components);
            this.screenTimer = new System.Windows.Forms.Timer(this.components);
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.SuspendLayout();
            //
            // groupBox1
            //
            this.groupBox1.Controls.Add(this.parListPower);
            this.groupBox1.Location = new System.Drawing.Point(10, 10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(150, 95);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Power Supply";
            //
            // parListPower
            //
            this.parListPower.Horizontal = false;
            this.parListPower.Location = new System.Drawing.Point(6, 14);
            this.parListPower.Margin = new System.Windows.Forms.Padding(4);
            this.parListPower.Name = "parListPower";
            this.parListPower.Size = new System.Drawing.Size(140, 76);
            this.parListPower.TabIndex = 0;
            //
            // groupBox2
            //
            this.groupBox2.Controls.Add(this.parListManual);
            this.groupBox2.Location = new System.Drawing.Point(10, 107);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(150, 95);
            this.groupBox2.TabIndex = 11;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Manual Control";
            //
            // parListManual
            //
            this.parListManual.Horizontal = false;
            this.parListManual.Location = new System.Drawing.Point(6, 15);
            this.parListManual.Margin = new System.Windows.Forms.Padding(4);
            this.parListManual.Name = "parListManual";
            this.parListManual.Size = new System.Drawing.Size(140, 77);
            this.parListManual.TabIndex = 1;
            //
            // groupBox4
            //
            this.groupBox4.Controls.Add(this.parListBat);
            this.groupBox4.Location = new System.Drawing.Point(10, 206);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(150, 120);
            this.groupBox4.TabIndex = 12;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Battery Status";
            //
            // parListBat
            //
            this.parListBat.Horizontal = false;
            this.parListBat.Location = new System.Drawing.Point(6, 14);
            this.parListBat.Margin = new System.Windows.Forms.Padding(4);
            this.parListBat.Name = "parListBat";
            this.parListBat.Size = new System.Drawing.Size(140, 105);
            this.parListBat.TabIndex = 1;
            //
            // groupBox5
            //
            this.groupBox5.Controls.Add(this.paramChart1);
            this.groupBox5.Location = new System.Drawing.Point(166, 10);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(212, 316);
            this.groupBox5.TabIndex = 13;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Parameters";
            //
            // paramChart1
            //
            this.paramChart1.Location = new System.Drawing.Point(2, 17);
            this.paramChart1.Margin = new System.Windows.Forms.Padding(4);
            this.paramChart1.Name = "paramChart1";
            this.paramChart1.Row3Title = "";
            this.paramChart1.ShowExtra = false;
            this.paramChart1.ShowRow3 = false;
            this.paramChart1.Size = new System.Drawing.Size(208, 292);
            this.paramChart1.TabIndex = 1;
            //
            // groupBox6
            //
            this.groupBox6.Controls.Add(this.label1);
            this.groupBox6.Location = new System.Drawing.Point(10, 329);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(368, 40);
            this.groupBox6.TabIndex = 3;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Description";
            //
            // label1
            //
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(349, 20);
            this.label1.TabIndex = 1;
            this.label1.Text = "Displays real time values from the module and allows manual override. ";
            //
            // commTimer
            //
            this.commTimer.Tick += new System.EventHandler(this.commTimer_Tick);
            //
            // screenTimer
            //
            this.screenTimer.Interval = 200;
            this.screenTimer.Tick += new System.EventHandler(this.ScreenTimerTick);
            //
            // tabControl1
            //
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(394, 408);
            this.tabControl1.TabIndex = 14;
            //
            // tabPage1
            //
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Controls.Add(this.groupBox6);
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Controls.Add(this.groupBox5);
            this.tabPage1.Controls.Add(this.groupBox4);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(386, 382);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Status";
            this.tabPage1.UseVisualStyleBackColor = true;
            //
            // DiagCtrl_PS21
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "DiagCtrl_PS21";
            this.Size = new System.Drawing.Size(394, 408);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
