/*
 * Shows live diagnostics for an IO card: four digital inputs, four digital outputs, four analogue
 * inputs, one analogue output and four counters. It also lets the user toggle the outputs and set
 * the analogue output. Two WinForms timers drive it. On each tick, commTimer either writes one
 * pending output change or asks the card for a fresh block of values. Every 200 ms, screenTimer
 * copies the received values from _ioPoints into the display lists. User edits go into
 * _ioPointsTemp with ValueChanged set, and commTimer later sends them; after setup, every access
 * to both lists in this class holds a Monitor lock on this control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Zalnemex.Protocols.Kf.KFPackets;
using RtuAdmin.App.Framework;
using Zalnemex.Protocols.Kf.Kingfisher;
using RtuAdmin.App.IoScaling;
using RtuAdmin.App.Modules;

namespace RtuAdmin.App.DiagControls
    {
    public class DiagCtrl_IO5 : DiagCtrl
        {
        /// <summary>
        /// Chart values in chart order: indices 0 to 3 are AI1 to AI4 and index 4 is AO1, which is
        /// also the parameter number the chart change handler reacts to.
        /// </summary>
        private List<double> _aiAoValues;
        /// <summary>
        /// Its Index locates the counters in _ioPoints, Index plus CardStartIndex is the address
        /// handed to counterControl, and its Num is added to the read length.
        /// </summary>
        private ModulePointGroup _counterGroup;
        private List<int> _counterValues;
        /// <summary>
        /// Digital input states shown in parListDI; each starts at -1 and keeps its last value
        /// until a readable point arrives.
        /// </summary>
        private List<int> _diValues;
        private List<int> _doValues;
        /// <summary>
        /// Stops itself on entry and restarts on exit, so ticks never overlap while a send or
        /// request is in progress.
        /// </summary>
        private Timer commTimer;
        private IContainer components;
        private DiagCounterControl counterControl;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private GroupBox groupBox4;
        private GroupBox groupBox5;
        private GroupBox groupBox6;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private ParamList parListDI;
        private ParamList parListDO;
        private ParamChart paramChart1;
        private Timer screenTimer;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;

        /// <summary>
        /// The designer controls must exist before CustomInitialize configures parListDI,
        /// parListDO, paramChart1 and counterControl.
        /// </summary>
        public DiagCtrl_IO5(KfInitialiser kfInit, int slotNumber, ModulePoints modPointTypes, Module mod)
            : base(kfInit, slotNumber, modPointTypes, mod)
            {
            InitializeComponent();
            CustomInitialize();
            }

        private void CustomInitialize()
            {
            _diValues = new List<int>();
            _doValues = new List<int>();
            _aiAoValues = new List<double>();
            _counterValues = new List<int>();
            _counterGroup = _modPointTypes.GetGroupFromIndex(13);

            // Ensure all status values are initialized

            for (var i = 0; i < 4; i++)
                {
                // These list lengths fix how many DI, DO and counter entries screenTimer_Tick
                // refreshes, because those loops run to each list's Count.
                _diValues.Add(-1);
                _doValues.Add(-1);
                }
            for (var i = 0; i < 5; i++)
                {
                _aiAoValues.Add(0);
                }
            for (var i = 0; i < 4; i++)
                {
                _counterValues.Add(0);
                }

            var parData = MakeParData_DI(0, 4, _diValues);
            parListDI.SetParConfig(parData);

            parData = MakeParData_DO(0, 4, _doValues);
            parListDO.SetParConfig(parData);
            // Only the output list subscribes to changes; clicking an input entry has no handler
            // here.
            parListDO.ListParValueChanged += parListDO_ListParValueChanged;

            var chartData = new List<ChartSettings>();
            chartData.Add(new ChartSettings("AI1", "%", _aiAoValues[0], 0, 100, ParAlgorithm.CalcPercentage, false, 0, 4, 20, "mA"));
            chartData.Add(new ChartSettings("AI2", "%", _aiAoValues[1], 0, 100, ParAlgorithm.CalcPercentage, false, 0, 4, 20, "mA"));
            chartData.Add(new ChartSettings("AI3", "%", _aiAoValues[2], 0, 100, ParAlgorithm.CalcPercentage, false, 0, 4, 20, "mA"));
            chartData.Add(new ChartSettings("AI4", "%", _aiAoValues[3], 0, 100, ParAlgorithm.CalcPercentage, false, 0, 4, 20, "mA"));
            // AO1 is the only entry passing true in this position, and as the fifth entry its
            // chart parameter number is 4.
            chartData.Add(new ChartSettings("AO1", "%", _aiAoValues[4], 0, 100, ParAlgorithm.CalcPercentage, true, 0, 4, 20, "mA"));
            paramChart1.SetParConfig(chartData, false, false);
            paramChart1.ChartParValueChanged += paramChart1_ChartParValueChanged;

            // Without a module the chart gets no scaling. Otherwise AI items come first and AO
            // items follow, the same order as the chart entries.
            if (_module != null)
                {
                var scaleAI = _module.GetIoScalingItems(IoType.AnalogueInput);
                var scaleAO = _module.GetIoScalingItems(IoType.AnalogueOutput);
                scaleAI.AddRange(scaleAO);
                paramChart1.Scaling = scaleAI;
                }
            // All 32 slots start null, and every reader in this class checks for null, so a point
            // not yet received is skipped instead of faulting.
            _ioPoints = new List<IOPoint>(32); // Setup empty IOPoints to receive data from the card 
            _ioPointsTemp = new List<IOValueTemp>(32); // Setup temporary values to hold changes before writing them to the IOPoint structure
            for (var i = 0; i < 32; i++)
                {
                _ioPoints.Add(null);
                _ioPointsTemp.Add(null);
                }
            // When the protocol is not initialised, neither timer starts and no response handler
            // is attached, so the control keeps showing its initial values; Dispose tests the same
            // flag before detaching.
            if (_KFInit.KFInitialized)
                {
                _KFInit.KFProt.KFReqIOValuesResponse += SendIOValuesProc;
                commTimer.Start();
                screenTimer.Start();
                }
            var counterAddr = _counterGroup.Index + _modPointTypes.CardStartIndex;
            counterControl.Init(_KFInit, counterAddr, _slotNumber);
            }

        private void commTimer_Tick(object sender, EventArgs e)
            {
            commTimer.Stop();
            var commOK = false;

            // While a read is outstanding (_waitingForMessage) the tick neither writes nor
            // requests, and only re-arms the timer.
            if (_KFInit.KFInitialized && !_waitingForMessage)
                {
                commOK = false;
                var ok = false;
                try
                    {
                    // Enter with ref ok sets ok only once the lock is held, so the finally block
                    // releases only a lock that was actually taken.
                    System.Threading.Monitor.Enter(this, ref ok);

                    // DO
                    for (var i = 0; i < _modPointTypes.DoNum; i++)
                        {
                        // The first changed output wins: whether or not the send works the loop
                        // breaks, so at most one point is written per tick and other changes wait
                        // for later ticks.
                        if (_ioPointsTemp[_modPointTypes.DoIdx + i] != null && _ioPointsTemp[_modPointTypes.DoIdx + i].ValueChanged)
                            {
                            var ioPoint = new IOPoint();
                            ioPoint.Value = _ioPointsTemp[_modPointTypes.DoIdx + i].Value;
                            ioPoint.sec = 0;
                            ioPoint.msec = 0;
                            ioPoint.flags = 0;
                            ioPoint.type = 19;
                            var pt = new List<IOPoint>();
                            pt.Add(ioPoint);
                            // The slot number is split by 16, for example slot 35 gives 2 and 3,
                            // and the point address is CardStartIndex + DoIdx + i.
                            if (!_KFInit.KFProt.SendIOValues(_slotNumber / 16,
                                _slotNumber % 16, _modPointTypes.CardStartIndex + _modPointTypes.DoIdx + i, 1, pt))
                                {
                                // On failure ValueChanged stays set, so the write is retried next
                                // tick; commOK stays false, so a read request still goes out this
                                // tick.
                                break;
                                }
                            // The flag is cleared only after a successful send.
                            _ioPointsTemp[_modPointTypes.DoIdx + i].ValueChanged = false;
                            commOK = true;
                            break;
                            }
                        }
                    // Analogue outputs are examined only when no digital output was written, so
                    // digital writes take priority.
                    if (!commOK)
                        {
                        //AO
                        for (var i = 0; i < _modPointTypes.AoNum; i++)
                            {
                            if (_ioPointsTemp[_modPointTypes.AoIdx + i] != null && _ioPointsTemp[_modPointTypes.AoIdx + i].ValueChanged)
                                {
                                var ioPoint = new IOPoint();
                                ioPoint.Value = _ioPointsTemp[_modPointTypes.AoIdx + i].Value;
                                ioPoint.sec = 0;
                                ioPoint.msec = 0;
                                ioPoint.flags = 0;
                                // Analogue output points go out with type 1, digital outputs with
                                // type 19.
                                ioPoint.type = 1;
                                var pt = new List<IOPoint>();
                                pt.Add(ioPoint);
                                if (!_KFInit.KFProt.SendIOValues(_slotNumber / 16,
                                    _slotNumber % 16, _modPointTypes.CardStartIndex + _modPointTypes.AoIdx + i, 1, pt))
                                    {
                                    break;
                                    }
                                _ioPointsTemp[_modPointTypes.AoIdx + i].ValueChanged = false;
                                commOK = true;
                                break;
                                }
                            }
                        }
                    }
                finally
                    {
                    if (ok)
                        {
                        System.Threading.Monitor.Exit(this);
                        }
                    }
                if (!commOK)
                    {
                    // One request reads every channel of the card from CardStartIndex, with length
                    // AiNum + AoNum + DiNum + DoNum + counter Num. The returned flag becomes
                    // _waitingForMessage and blocks further sends and requests while set.
                    _waitingForMessage = _KFInit.KFProt.RegIOValues(_slotNumber / 16, _slotNumber % 16,
                        _modPointTypes.CardStartIndex, _modPointTypes.AiNum + _modPointTypes.AoNum + _modPointTypes.DiNum + _modPointTypes.DoNum + _counterGroup.Num);
                    }
                }
            commTimer.Start();
            }

        private void parListDO_ListParValueChanged(object sender, ListParEventArgs e)
            {
            var parNum = e.ParNumber;
            var ok = false;
            try
                {
                System.Threading.Monitor.Enter(this, ref ok);
                if (_ioPointsTemp[_modPointTypes.DoIdx + parNum] != null)
                    {
                    // Toggles the pending state: a current value of 0 becomes true and any nonzero
                    // value becomes false. If the slot is still null the click is ignored.
                    _ioPointsTemp[_modPointTypes.DoIdx + parNum].Value = !Convert.ToBoolean(_ioPointsTemp[_modPointTypes.DoIdx + parNum].Value);
                    _ioPointsTemp[_modPointTypes.DoIdx + parNum].ValueChanged = true;
                    }
                }
            finally
                {
                if (ok)
                    {
                    System.Threading.Monitor.Exit(this);
                    }
                }
            }

        private void paramChart1_ChartParValueChanged(object sender, ChartParEventArgs e)
            {
            var ok = false;
            try
                {
                System.Threading.Monitor.Enter(this, ref ok);
                // Only parameter 4 (AO1) is stored, into the slot at AoIdx; other parameter
                // numbers are ignored.
                if (e.ParNumber == 4 && _ioPointsTemp[_modPointTypes.AoIdx] != null)
                    // Only only one chart parameter, therefore this short-cut implementation
                    {
                    _ioPointsTemp[_modPointTypes.AoIdx].Value = e.ParValue;
                    _ioPointsTemp[_modPointTypes.AoIdx].ValueChanged = true;
                    }
                }
            finally
                {
                if (ok)
                    {
                    System.Threading.Monitor.Exit(this);
                    }
                }
            }

        private void screenTimer_Tick(object sender, EventArgs e)
            {
            screenTimer.Stop();
            int value;
            var ok = false;
            try
                {
                System.Threading.Monitor.Enter(this, ref ok);
                // Copy values to temporary operand state array

                for (var i = 0; i < _diValues.Count; i++)
                    {
                    if (_ioPoints[_modPointTypes.DiIdx + i] != null)
                        {
                        if (_ioPoints[_modPointTypes.DiIdx + i].GetInt32Value(out value))
                            {
                            _diValues[i] = value;
                            }
                        }
                    }
                for (var i = 0; i < _doValues.Count; i++)
                    {
                    if (_ioPoints[_modPointTypes.DoIdx + i] != null)
                        {
                        if (_ioPoints[_modPointTypes.DoIdx + i].GetInt32Value(out value))
                            {
                            _doValues[i] = value;
                            }
                        }
                    }
                for (var i = 0; i < _modPointTypes.AiNum; i++)
                    {
                    if (_ioPoints[_modPointTypes.AiIdx + i] != null)
                        {
                        if (_ioPoints[_modPointTypes.AiIdx + i].GetInt32Value(out value))
                            {
                            // A reading with bit 0x8000 set is shown as 0: 0x8005 gives 0, while
                            // 0x1234 gives 4660.
                            _aiAoValues[i] = (value & 0x8000) == 0x8000 ? 0 : value;
                            }
                        }
                    }
                for (var i = 0; i < _counterValues.Count; i++)
                    {
                    if (_ioPoints[_counterGroup.Index + i] != null)
                        {
                        // Each counter is also pushed to counterControl while the lock is still
                        // held.
                        if (_ioPoints[_counterGroup.Index + i].GetInt32Value(out value))
                            {
                            _counterValues[i] = value;
                            counterControl.SetCounter(i, value);
                            }
                        }
                    }
                // The analogue output is read back separately into index 4 of the chart list.
                if (_ioPoints[_modPointTypes.AoIdx] != null)
                    {
                    if (_ioPoints[_modPointTypes.AoIdx].GetInt32Value(out value))
                        {
                        _aiAoValues[4] = (value & 0x8000) == 0x8000 ? 0 : value;
                        }
                    }
                }
            finally
                {
                if (ok)
                    {
                    System.Threading.Monitor.Exit(this);
                    }
                }
            // The controls are updated after the lock is released; entries not refreshed this tick
            // keep their previous values.
            parListDI.SetParValues(_diValues);
            parListDO.SetParValues(_doValues);
            paramChart1.SetValues(_aiAoValues);
            screenTimer.Start();
            }

        /// <summary>
        /// Both timers stop before the handlers are detached, and the protocol handler is removed
        /// only under the same condition that attached it.
        /// </summary>
        protected override void Dispose(bool disposing)
            {
            if (disposing)
                {
                screenTimer.Stop();
                commTimer.Stop();
                parListDO.ListParValueChanged -= parListDO_ListParValueChanged;
                paramChart1.ChartParValueChanged -= paramChart1_ChartParValueChanged;
                if (_KFInit.KFInitialized)
                    {
                    _KFInit.KFProt.KFReqIOValuesResponse -= SendIOValuesProc;
                    }
                }
            if (disposing && (components != null))
                {
                components.Dispose();
                }
            base.Dispose(disposing);
            }

        /// <summary>
        /// Lays out a Status tab holding the DI, DO and analogue groups and a Counters tab holding
        /// counterControl. commTimer gets no Interval here, so it runs at the WinForms default of
        /// 100 ms.
        /// </summary>
        protected void InitializeComponent()
            {
            components = new Container();
            groupBox4 = new GroupBox();
            parListDI = new ParamList();
            groupBox3 = new GroupBox();
            label3 = new Label();
            label1 = new Label();
            groupBox2 = new GroupBox();
            parListDO = new ParamList();
            commTimer = new Timer(components);
            screenTimer = new Timer(components);
            tabControl1 = new TabControl();
            tabPage1 = new TabPage();
            groupBox1 = new GroupBox();
            paramChart1 = new ParamChart();
            tabPage2 = new TabPage();
            groupBox5 = new GroupBox();
            label2 = new Label();
            groupBox6 = new GroupBox();
            label4 = new Label();
            counterControl = new DiagCounterControl();
            groupBox4.SuspendLayout();
            groupBox3.SuspendLayout();
            groupBox2.SuspendLayout();
            tabControl1.SuspendLayout();
            tabPage1.SuspendLayout();
            groupBox1.SuspendLayout();
            tabPage2.SuspendLayout();
            groupBox5.SuspendLayout();
            groupBox6.SuspendLayout();
            SuspendLayout();
            // 
            // groupBox4
            // 
            groupBox4.Controls.Add(parListDI);
            groupBox4.Location = new System.Drawing.Point(10, 10);
            groupBox4.Name = "groupBox4";
            groupBox4.Size = new System.Drawing.Size(144, 145);
            groupBox4.TabIndex = 13;
            groupBox4.TabStop = false;
            groupBox4.Text = "Digital Inputs";
            // 
            // parListDI
            // 
            parListDI.Horizontal = false;
            parListDI.Location = new System.Drawing.Point(5, 20);
            parListDI.Name = "parListDI";
            parListDI.Size = new System.Drawing.Size(135, 119);
            parListDI.TabIndex = 1;
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(label3);
            groupBox3.Controls.Add(label1);
            groupBox3.Location = new System.Drawing.Point(10, 312);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new System.Drawing.Size(365, 58);
            groupBox3.TabIndex = 12;
            groupBox3.TabStop = false;
            groupBox3.Text = "Description";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(15, 36);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(322, 13);
            label3.TabIndex = 2;
            label3.Text = "Press the appropriate channel button to toggle digital output states.";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(15, 19);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(217, 13);
            label1.TabIndex = 1;
            label1.Text = "Displays real time IO values from the module.";
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(parListDO);
            groupBox2.Location = new System.Drawing.Point(10, 161);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(144, 145);
            groupBox2.TabIndex = 15;
            groupBox2.TabStop = false;
            groupBox2.Text = "Digital Outputs";
            // 
            // parListDO
            // 
            parListDO.Horizontal = false;
            parListDO.Location = new System.Drawing.Point(5, 19);
            parListDO.Name = "parListDO";
            parListDO.Size = new System.Drawing.Size(135, 119);
            parListDO.TabIndex = 1;
            // 
            // commTimer
            // 
            commTimer.Tick += commTimer_Tick;
            // 
            // screenTimer
            // 
            screenTimer.Interval = 200;
            screenTimer.Tick += screenTimer_Tick;
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Controls.Add(tabPage2);
            tabControl1.Location = new System.Drawing.Point(0, 0);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new System.Drawing.Size(394, 408);
            tabControl1.TabIndex = 16;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(groupBox1);
            tabPage1.Controls.Add(groupBox4);
            tabPage1.Controls.Add(groupBox2);
            tabPage1.Controls.Add(groupBox3);
            tabPage1.Location = new System.Drawing.Point(4, 22);
            tabPage1.Name = "tabPage1";
            tabPage1.Padding = new Padding(3);
            tabPage1.Size = new System.Drawing.Size(386, 382);
            tabPage1.TabIndex = 0;
            tabPage1.Text = "Status";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(paramChart1);
            groupBox1.Location = new System.Drawing.Point(160, 10);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(215, 296);
            groupBox1.TabIndex = 16;
            groupBox1.TabStop = false;
            groupBox1.Text = "Analog Inputs/Outputs";
            // 
            // paramChart1
            // 
            paramChart1.Location = new System.Drawing.Point(2, 19);
            paramChart1.Name = "paramChart1";
            paramChart1.Row3Title = "";
            paramChart1.ShowExtra = false;
            paramChart1.ShowRow3 = false;
            paramChart1.Size = new System.Drawing.Size(210, 274);
            paramChart1.TabIndex = 0;
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(groupBox6);
            tabPage2.Controls.Add(counterControl);
            tabPage2.Controls.Add(groupBox5);
            tabPage2.Location = new System.Drawing.Point(4, 22);
            tabPage2.Name = "tabPage2";
            tabPage2.Size = new System.Drawing.Size(386, 382);
            tabPage2.TabIndex = 1;
            tabPage2.Text = "Counters";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBox5
            // 
            groupBox5.Controls.Add(label2);
            groupBox5.Location = new System.Drawing.Point(10, 312);
            groupBox5.Name = "groupBox5";
            groupBox5.Size = new System.Drawing.Size(365, 58);
            groupBox5.TabIndex = 16;
            groupBox5.TabStop = false;
            groupBox5.Text = "Description";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(15, 18);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(246, 13);
            label2.TabIndex = 1;
            label2.Text = "Displays real time Counter values from the module. ";
            // 
            // groupBox6
            // 
            groupBox6.Controls.Add(label4);
            groupBox6.Location = new System.Drawing.Point(10, 316);
            groupBox6.Name = "groupBox6";
            groupBox6.Size = new System.Drawing.Size(365, 54);
            groupBox6.TabIndex = 18;
            groupBox6.TabStop = false;
            groupBox6.Text = "Description";
            // 
            // label4
            // 
            label4.Location = new System.Drawing.Point(6, 16);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(345, 31);
            label4.TabIndex = 1;
            label4.Text = "Displays real time counter values for selected digital input channels.\r\nPress the appropriate channel button to clear the counter.\r\n";
            // 
            // counterControl
            // 
            counterControl.Location = new System.Drawing.Point(10, 10);
            counterControl.Name = "counterControl";
            counterControl.NumLineControls = 4;
            counterControl.Size = new System.Drawing.Size(365, 300);
            counterControl.TabIndex = 17;
            // 
            // DiagCtrl_IO5
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tabControl1);
            Name = "DiagCtrl_IO5";
            Size = new System.Drawing.Size(394, 408);
            groupBox4.ResumeLayout(false);
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            groupBox2.ResumeLayout(false);
            tabControl1.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            tabPage2.ResumeLayout(false);
            groupBox5.ResumeLayout(false);
            groupBox5.PerformLayout();
            groupBox6.ResumeLayout(false);
            ResumeLayout(false);
            }
        }
    }
