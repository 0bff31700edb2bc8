/*
 * A WinForms diagnostics panel for one I/O module that polls point values through
 * `_KFInit.KFProt`, shows them on three tabs (digital inputs, digital outputs, analog
 * inputs/outputs) and lets the user change outputs. Two timers drive it. `commTimer` either sends
 * a single pending output change or requests I/O values, alternating between the first 16 points
 * and the rest. `screenTimer` copies `_ioPoints` into local lists and pushes them to the
 * `ParamList`/`ParamChart` controls. User edits land in `_ioPointsTemp` with `ValueChanged` set,
 * under `lock(this)`, and `commTimer` later consumes them, so both sides share those lists only
 * inside that lock.
 */
namespace RtuAdmin.App.G30SA.DiagControlsG30
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using global::Zalnemex.Protocols.Kf.Kingfisher;
    using global::Zalnemex.Protocols.Kf.KFPackets;

    using RtuAdmin.App.Framework;
    using RtuAdmin.App.IoScaling;
    using RtuAdmin.App.Modules;
    using RtuAdmin.App.Views;

    public class DiagCtrl_MX3 : DiagCtrl_MX
    {
        /// <summary>
        /// Eight chart values in chart order: indices 0–5 are AI1–AI6 and 6–7 are AO1–AO2. All
        /// eight are refreshed from `_ioPoints` at `AiIdx + i`.
        /// </summary>
        private List<double> AI_AO_values;
        /// <summary>
        /// Low four bits of each digital input's point type, shown next to the value. There are
        /// seven per list, and each starts at -1 until a value arrives.
        /// </summary>
        private List<int> DI_types1_7;
        private List<int> DI_types8_14;
        /// <summary>
        /// Digital input values split into two lists of seven: points `DiIdx+0..6` and
        /// `DiIdx+7..13`. Each holds -1 until the first successful read.
        /// </summary>
        private List<int> DI_values1_7;
        private List<int> DI_values8_14;
        /// <summary>
        /// Eight digital output readbacks. Each holds -1 until read.
        /// </summary>
        private List<int> DO_values1_8;

        /// <summary>
        /// No `Interval` is set for this timer in `InitializeComponent`, so it ticks at the
        /// WinForms default of 100 ms.
        /// </summary>
        private System.Windows.Forms.Timer commTimer;
        private System.ComponentModel.IContainer components;

        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private GroupBox groupBox4;
        private GroupBox groupBox5;
        private GroupBox groupBox6;
        private Label label1;
        private Label label2;
        private Label label3;

        private ParamList parListDI1_8;
        private ParamList parListDI9_16;
        private ParamList parListDO1_8;
        private ParamChart paramChart1;
        /// <summary>
        /// Ticks every 200 ms to refresh the displayed values.
        /// </summary>
        private System.Windows.Forms.Timer screenTimer;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;

        /// <summary>
        /// `InitializeComponent` must run first because `CustomInitialize` configures and
        /// subscribes to the controls it creates.
        /// </summary>
        public DiagCtrl_MX3()
        {
            this.InitializeComponent();
            this.CustomInitialize();
        }

        /// <summary>
        /// Passes the connection, slot and configuration objects to the base. `CustomInitialize`
        /// then reads `_confData`, `_module` and `_KFInit` when building the channel widgets.
        /// </summary>
        public DiagCtrl_MX3(KfInitialiser kfInit, int slotNumber, ModulePoints modPointTypes, MXConfigData confData, Module mod)
            : base(kfInit, slotNumber, modPointTypes, confData, mod)
        {
            this.InitializeComponent();
            this.CustomInitialize();
        }

        /// <summary>
        /// Stops both timers before unsubscribing, so no tick runs against controls being torn
        /// down. The protocol response handler is removed only when `KFInitialized` is true, the
        /// same condition under which `CustomInitialize` added it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.screenTimer.Stop();
                this.commTimer.Stop();
                this.parListDO1_8.ListParValueChanged -= this.parListDO1_8_ListParValueChanged;
                this.parListDO1_8.ListParIntValueChanged -= this.parListDO1_8_ListParIntValueChanged;
                this.paramChart1.ChartParValueChanged -= this.paramChart1_ChartParValueChanged;
                if (this._KFInit.KFInitialized)
                {
                    this._KFInit.KFProt.KFReqIOValuesResponse -= this.SendIOValuesProc;
                }
            }

            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Stopping at entry and restarting at exit measures the interval from the end of each
        /// tick. The whole exchange is skipped while `_waitingForMessage` is true, so at most one
        /// outstanding read request exists.
        /// </summary>
        private void commTimer_Tick(object sender, EventArgs e)
        {
            int i;
            this.commTimer.Stop();
            if (this._KFInit.KFInitialized && !this._waitingForMessage)
            {
                var IOValueSend = false;
                lock (this)
                {
                    // Scans outputs for the first entry with `ValueChanged` and sends only that
                    // point, then breaks. If the send fails, the break leaves `ValueChanged` true
                    // so the point is retried on a later tick, and this tick falls through to a
                    // read request.
                    for (i = 0; i < this._modPointTypes.DoNum; i++)
                    {
                        if ((this._ioPointsTemp[this._modPointTypes.DoIdx + i] != null) && this._ioPointsTemp[this._modPointTypes.DoIdx + i].ValueChanged)
                        {
                            var iOPoint = new IOPoint
                            {
                                Value = this._ioPointsTemp[this._modPointTypes.DoIdx + i].Value,
                                sec = 0,
                                msec = 0,
                                flags = 0
                            };
                            // The point type written depends on the channel's output mode from
                            // `doConf`. A mode outside the three cases leaves the type at its
                            // default.
                            switch (doConf[i])
                            {
                                case DOOutputType.Normal:
                                    iOPoint.type = 0x13;
                                    break;
                                case DOOutputType.Pulse:
                                    iOPoint.type = 0x18;
                                    break;
                                case DOOutputType.Frequency:
                                    iOPoint.type = 0x26;
                                    break;
                            }
                            var iOList = new List<IOPoint> { iOPoint };
                            // The slot number is split into high and low nibbles, e.g. slot 0x23
                            // gives 2 and 3. The point address is `CardStartIndex` plus the
                            // output's offset.
                            if (!this._KFInit.KFProt.SendIOValues(this._slotNumber / 0x10, this._slotNumber % 0x10, this._modPointTypes.CardStartIndex + this._modPointTypes.DoIdx + i, 1, iOList))
                            {
                                break;
                            }
                            this._ioPointsTemp[this._modPointTypes.DoIdx + i].ValueChanged = false;
                            IOValueSend = true;
                            break;
                        }
                    }
                    // Analog outputs are considered only when no digital output was sent this
                    // tick, so digital changes take priority.
                    if (!IOValueSend)
                    {
                        for (i = 0; i < this._modPointTypes.AoNum; i++)
                        {
                            if ((this._ioPointsTemp[this._modPointTypes.AoIdx + i] != null) && this._ioPointsTemp[this._modPointTypes.AoIdx + i].ValueChanged)
                            {
                                var iOPoint = new IOPoint
                                {
                                    Value = this._ioPointsTemp[this._modPointTypes.AoIdx + i].Value,
                                    sec = 0,
                                    msec = 0,
                                    flags = 0,
                                    type = 1
                                };
                                var list2 = new List<IOPoint> { iOPoint };
                                if (!this._KFInit.KFProt.SendIOValues(this._slotNumber / 0x10, this._slotNumber % 0x10, this._modPointTypes.CardStartIndex + this._modPointTypes.AoIdx + i, 1, list2))
                                {
                                    break;
                                }
                                this._ioPointsTemp[this._modPointTypes.AoIdx + i].ValueChanged = false;
                                IOValueSend = true;
                                break;
                            }
                        }
                    }
                }
                // Reads only happen on ticks where nothing was written. The first request covers
                // 16 points from `CardStartIndex`; the next covers the remainder. For example,
                // with 14 DI, 8 DO, 6 AI and 2 AO there are 30 points, so the second request asks
                // for 14 points starting at `CardStartIndex + 16`.
                if (!IOValueSend)
                {
                    if (this._reqFirst16)
                    {
                        this._waitingForMessage = this._KFInit.KFProt.RegIOValues(this._slotNumber / 0x10, this._slotNumber % 0x10, this._modPointTypes.CardStartIndex, 0x10);
                    }
                    else
                    {
                        this._waitingForMessage = this._KFInit.KFProt.RegIOValues(this._slotNumber / 0x10, this._slotNumber % 0x10, this._modPointTypes.CardStartIndex + 0x10, (((this._modPointTypes.DiNum + this._modPointTypes.DoNum) + this._modPointTypes.AiNum) + this._modPointTypes.AoNum) - 0x10);
                    }
                    // Toggles whether or not the request succeeded, so the halves alternate on
                    // every read tick.
                    this._reqFirst16 = !this._reqFirst16;
                }
            }
            this.commTimer.Start();
        }

        /// <summary>
        /// Builds per-channel output modes, chart and list widgets, and 32-slot point buffers. It
        /// then starts polling only if the protocol is initialized.
        /// </summary>
        private void CustomInitialize()
        {
            this.doConf = new DOOutputType[8];
            int i;
            // Each character of `doOutputMode` sets one channel's mode: "F" is frequency, "P" is
            // pulse, anything else is normal. For example, "NNFFPPNN" makes channels 3–4 frequency
            // and 5–6 pulse. A null `_confData` gives all normal. A string shorter than eight
            // makes `Substring` throw, and the catch falls back to normal.
            for (i = 0; i < this.doConf.Length; i++)
            {
                try
                {
                    var str = "N";
                    if (this._confData != null)
                    {
                        str = this._confData.doOutputMode.Substring(i, 1);
                    }
                    if (str.Equals("F"))
                    {
                        this.doConf[i] = DOOutputType.Frequency;
                    }
                    else if (str.Equals("P"))
                    {
                        this.doConf[i] = DOOutputType.Pulse;
                    }
                    else
                    {
                        this.doConf[i] = DOOutputType.Normal;
                    }
                }
                catch
                {
                    this.doConf[i] = DOOutputType.Normal;
                }
            }
            this.AI_AO_values = new List<double>();
            for (i = 0; i < 8; i++)
            {
                this.AI_AO_values.Add(0.0);
            }
            // The chart order (six inputs, then two outputs flagged true) matters.
            // `paramChart1_ChartParValueChanged` subtracts `AiNum` from the chart index to find
            // the analog output.
            var chartPar = new List<ChartSettings>
            {
                new ChartSettings("AI1", "%", this.AI_AO_values[0], 0, 100, ParAlgorithm.CalcMxPercentage, false, 0),
                new ChartSettings("AI2", "%", this.AI_AO_values[1], 0, 100, ParAlgorithm.CalcMxPercentage, false, 0),
                new ChartSettings("AI3", "%", this.AI_AO_values[2], 0, 100, ParAlgorithm.CalcMxPercentage, false, 0),
                new ChartSettings("AI4", "%", this.AI_AO_values[3], 0, 100, ParAlgorithm.CalcMxPercentage, false, 0),
                new ChartSettings("AI5", "%", this.AI_AO_values[4], 0, 100, ParAlgorithm.CalcMxPercentage, false, 0),
                new ChartSettings("AI6", "%", this.AI_AO_values[5], 0, 100, ParAlgorithm.CalcMxPercentage, false, 0),
                new ChartSettings("AO1", "%", this.AI_AO_values[4], 0, 100, ParAlgorithm.CalcMxPercentage, true, 0),
                new ChartSettings("AO2", "%", this.AI_AO_values[5], 0, 100, ParAlgorithm.CalcMxPercentage, true, 0)
            };
            this.paramChart1.SetParConfig(chartPar, false, false);
            this.paramChart1.ChartParValueChanged += this.paramChart1_ChartParValueChanged;
            // Input scaling items come first with output items appended, matching the chart's
            // input-then-output order.
            if (this._module != null)
            {
                var ioscalingItems = this._module.GetIoScalingItems(IoType.In);
                var collection = this._module.GetIoScalingItems(IoType.Out);
                ioscalingItems.AddRange(collection);
                this.paramChart1.Scaling = ioscalingItems;
            }
            this.DI_values1_7 = new List<int>();
            this.DI_values8_14 = new List<int>();
            this.DO_values1_8 = new List<int>();
            this.DI_types1_7 = new List<int>();
            this.DI_types8_14 = new List<int>();
            for (i = 0; i < 8; i++)
            {
                this.DO_values1_8.Add(-1);
            }
            for (i = 0; i < 7; i++)
            {
                this.DI_values1_7.Add(-1);
                this.DI_values8_14.Add(-1);
                this.DI_types1_7.Add(-1);
                this.DI_types8_14.Add(-1);
            }
            // The first list starts at input 0 and the second at input 7, seven channels each,
            // matching the split of the value lists.
            var listParData = this.MakeParData_DI(0, 7, this.DI_values1_7);
            this.parListDI1_8.SetParConfig(listParData);
            var collection2 = this.MakeParData_DI(7, 7, this.DI_values8_14);
            this.parListDI9_16.SetParConfig(collection2);
            var list2 = new List<ListParData>();
            // Each output gets a widget matching its mode. Frequency channels 0–3 get a text
            // entry, while 4–7 get a dropdown filled from `ParamList.GetFreqList()`. Pulse
            // channels get a text entry, and normal channels a plain on/off button.
            for (var j = 0; j < 8; j++)
            {
                var ioPointLabel = this.GetIoPointLabel(j);
                switch (this.doConf[j])
                {
                    case DOOutputType.Normal:
                        list2.Add(new ListParData(j, ListParType.ButtonImageText, ioPointLabel, this.DO_values1_8[j], _onOffDict));
                        break;

                    case DOOutputType.Frequency:
                        if (j < 4)
                        {
                            list2.Add(new ListParData(j, ListParType.ButtonText, ioPointLabel, this.DO_values1_8[j], _onOffDict, 0, 0x2710, null));
                        }
                        else
                        {
                            list2.Add(new ListParData(j, ListParType.ButtonDropdown, ioPointLabel, this.DO_values1_8[j], _onOffDict, 0, 500, ParamList.GetFreqList()));
                        }
                        break;

                    case DOOutputType.Pulse:
                        list2.Add(new ListParData(j, ListParType.ButtonText, ioPointLabel, this.DO_values1_8[j], _onOffDict, 1, 0x3e80, null));
                        break;
                }
            }
            this.parListDO1_8.SetParConfig(list2);
            this.parListDO1_8.ListParValueChanged += this.parListDO1_8_ListParValueChanged;
            this.parListDO1_8.ListParIntValueChanged += this.parListDO1_8_ListParIntValueChanged;
            // Both buffers have exactly 32 null slots. Every `DiIdx`/`DoIdx`/`AiIdx`/`AoIdx`
            // offset used elsewhere must stay below 32, or the indexing throws.
            this._ioPoints = new List<IOPoint>(0x20);
            this._ioPointsTemp = new List<IOValueTemp>(0x20);
            for (i = 0; i < 0x20; i++)
            {
                this._ioPoints.Add(null);
                this._ioPointsTemp.Add(null);
            }
            // Without an initialized protocol, no response handler is attached and neither timer
            // runs, so the panel stays at its initial values.
            if (this._KFInit.KFInitialized)
            {
                this._KFInit.KFProt.KFReqIOValuesResponse += this.SendIOValuesProc;
                this.commTimer.Start();
                this.screenTimer.Start();
            }
        }

        /// <summary>
        /// Replaces the output's temp entry with a new changed value. Within this class it is the
        /// only place that creates `IOValueTemp` entries; the other handlers update existing ones
        /// only.
        /// </summary>
        private void parListDO1_8_ListParIntValueChanged(object sender, ListParEventArgs e)
        {
            lock (this)
            {
                this._ioPointsTemp[this._modPointTypes.DoIdx + e.ParNumber] = new IOValueTemp(e.ParValue, true);
            }
        }

        /// <summary>
        /// Flips the stored output: any nonzero value becomes false and zero becomes true. Nothing
        /// happens while the entry is still null.
        /// </summary>
        private void parListDO1_8_ListParValueChanged(object sender, ListParEventArgs e)
        {
            var parNumber = e.ParNumber;
            lock (this)
            {
                if (this._ioPointsTemp[this._modPointTypes.DoIdx + parNumber] != null)
                {
                    this._ioPointsTemp[this._modPointTypes.DoIdx + parNumber].Value = !Convert.ToBoolean(this._ioPointsTemp[this._modPointTypes.DoIdx + parNumber].Value);
                    this._ioPointsTemp[this._modPointTypes.DoIdx + parNumber].ValueChanged = true;
                }
            }
        }

        /// <summary>
        /// Maps the chart index to an analog output: with `AiNum` 6, chart index 6 (AO1) gives 0,
        /// so the entry at `AoIdx` is used. The value is flagged only when it differs from the
        /// stored integer, so an unchanged value is not resent.
        /// </summary>
        private void paramChart1_ChartParValueChanged(object sender, ChartParEventArgs e)
        {
            var num = e.ParNumber - this._modPointTypes.AiNum;
            var parValue = e.ParValue;
            lock (this)
            {
                if ((this._ioPointsTemp[this._modPointTypes.AoIdx + num] != null) && (Convert.ToInt32(this._ioPointsTemp[this._modPointTypes.AoIdx + num].Value) != parValue))
                {
                    this._ioPointsTemp[this._modPointTypes.AoIdx + num].Value = parValue;
                    this._ioPointsTemp[this._modPointTypes.AoIdx + num].ValueChanged = true;
                }
            }
        }

        /// <summary>
        /// Copies buffered point values under the lock, then updates the controls outside it. A
        /// point that is null or not readable as an integer keeps its previous value.
        /// </summary>
        private void screenTimer_Tick(object sender, EventArgs e)
        {
            this.screenTimer.Stop();
            lock (this)
            {
                int num;
                for (var i = 0; i < this.AI_AO_values.Count; i++)
                {
                    if ((this._ioPoints[this._modPointTypes.AiIdx + i] != null) && this._ioPoints[this._modPointTypes.AiIdx + i].GetInt32Value(out num))
                    {
                        this.AI_AO_values[i] = num;
                    }
                }
                for (var j = 0; j < this.DI_values1_7.Count; j++)
                {
                    if ((this._ioPoints[this._modPointTypes.DiIdx + j] != null) && this._ioPoints[this._modPointTypes.DiIdx + j].GetInt32Value(out num))
                    {
                        this.DI_values1_7[j] = num;
                        // Masking with 15 keeps only the low four bits of the point type for
                        // display.
                        this.DI_types1_7[j] = this._ioPoints[this._modPointTypes.DiIdx + j].type & 15;
                    }
                }
                for (var k = 0; k < this.DI_values8_14.Count; k++)
                {
                    // The second input list reads from offset 7, continuing after the first seven
                    // inputs.
                    if ((this._ioPoints[this._modPointTypes.DiIdx + k + 7] != null) && this._ioPoints[this._modPointTypes.DiIdx + k + 7].GetInt32Value(out num))
                    {
                        this.DI_values8_14[k] = num;
                        this.DI_types8_14[k] = this._ioPoints[this._modPointTypes.DiIdx + k + 7].type & 15;
                    }
                }
                for (var m = 0; m < this.DO_values1_8.Count; m++)
                {
                    if ((this._ioPoints[this._modPointTypes.DoIdx + m] != null) && this._ioPoints[this._modPointTypes.DoIdx + m].GetInt32Value(out num))
                    {
                        this.DO_values1_8[m] = num;
                    }
                }
            }
            // Pushes all four lists to the controls after the lock is released, so UI work does
            // not hold up the event handlers.
            this.paramChart1.SetValues(this.AI_AO_values);
            this.parListDI1_8.SetParValuesTypes(this.DI_values1_7, this.DI_types1_7);
            this.parListDI9_16.SetParValuesTypes(this.DI_values8_14, this.DI_types8_14);
            this.parListDO1_8.SetParValues(this.DO_values1_8);
            this.screenTimer.Start();
        }

        /// <summary>
        /// Designer-generated layout with three tabs: digital inputs, digital outputs and the
        /// analog chart. Both timers are created in `components`, so `Dispose` releases them
        /// through `components.Dispose`.
        /// </summary>
        protected void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.parListDI1_8 = new ParamList();
            this.parListDI9_16 = new ParamList();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.parListDO1_8 = new ParamList();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.paramChart1 = new ParamChart();
            this.commTimer = new System.Windows.Forms.Timer(this.components);
            this.screenTimer = new System.Windows.Forms.Timer(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(394, 408);
            this.tabControl1.TabIndex = 10;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox4);
            this.tabPage1.Controls.Add(this.groupBox3);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(386, 382);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "DI channels";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.parListDI1_8);
            this.groupBox4.Controls.Add(this.parListDI9_16);
            this.groupBox4.Location = new System.Drawing.Point(10, 10);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(365, 273);
            this.groupBox4.TabIndex = 6;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Digital Inputs";
            this.groupBox4.UseCompatibleTextRendering = true;
            // 
            // parListDI1_8
            // 
            this.parListDI1_8.Location = new System.Drawing.Point(17, 20);
            this.parListDI1_8.Name = "parListDI1_8";
            this.parListDI1_8.Size = new System.Drawing.Size(153, 240);
            this.parListDI1_8.TabIndex = 1;
            // 
            // parListDI9_16
            // 
            this.parListDI9_16.Location = new System.Drawing.Point(218, 20);
            this.parListDI9_16.Name = "parListDI9_16";
            this.parListDI9_16.Size = new System.Drawing.Size(150, 240);
            this.parListDI9_16.TabIndex = 2;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Location = new System.Drawing.Point(10, 290);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(365, 80);
            this.groupBox3.TabIndex = 5;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Description";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(14, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(345, 31);
            this.label1.TabIndex = 1;
            this.label1.Text = "Displays real time values from the module and allows manual override.  Press the " +
                "appropriate channel button to toggle output state.";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.groupBox1);
            this.tabPage2.Controls.Add(this.groupBox2);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(386, 382);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "DO channels";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.parListDO1_8);
            this.groupBox1.Location = new System.Drawing.Point(10, 10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(365, 273);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Digital Outputs";
            this.groupBox1.UseCompatibleTextRendering = true;
            // 
            // parListDO1_8
            // 
            this.parListDO1_8.Location = new System.Drawing.Point(17, 20);
            this.parListDO1_8.Name = "parListDO1_8";
            this.parListDO1_8.Size = new System.Drawing.Size(153, 240);
            this.parListDO1_8.TabIndex = 1;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Location = new System.Drawing.Point(10, 290);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(365, 80);
            this.groupBox2.TabIndex = 9;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Description";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(14, 29);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(345, 31);
            this.label2.TabIndex = 1;
            this.label2.Text = "Displays real time values from the module and allows manual override.  Press the " +
                "appropriate channel button to toggle output state.";
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.groupBox5);
            this.tabPage3.Controls.Add(this.groupBox6);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(386, 382);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "AI/AO channels";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.label3);
            this.groupBox5.Location = new System.Drawing.Point(10, 313);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(365, 58);
            this.groupBox5.TabIndex = 15;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Description";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(15, 18);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(345, 31);
            this.label3.TabIndex = 1;
            this.label3.Text = "Displays real time values from the module and allows manual override.  Press the " +
                "appropriate channel button to toggle output state.";
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.paramChart1);
            this.groupBox6.Location = new System.Drawing.Point(10, 10);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(365, 296);
            this.groupBox6.TabIndex = 16;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Analog Inputs/Outputs";
            // 
            // paramChart1
            // 
            this.paramChart1.Location = new System.Drawing.Point(14, 19);
            this.paramChart1.Name = "paramChart1";
            this.paramChart1.Size = new System.Drawing.Size(345, 271);
            this.paramChart1.TabIndex = 0;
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
            // DiagCtrl_MX3
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "DiagCtrl_MX3";
            this.Size = new System.Drawing.Size(394, 408);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
