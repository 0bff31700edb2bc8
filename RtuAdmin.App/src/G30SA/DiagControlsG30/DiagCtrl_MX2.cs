/*
 * Provides a live diagnostics view for an I/O module, with 14 digital inputs in two lists of
 * seven, 8 digital outputs and a chart of six analog values, built on DiagCtrl_MX.
 * CustomInitialize reads each output's mode from the configuration string, builds the widgets and
 * sizes two 32-slot buffers. It then subscribes SendIOValuesProc and starts both timers, but only
 * when the protocol layer is initialised. User edits to outputs land in _ioPointsTemp, and
 * commTimer_Tick sends them one per tick; when nothing is pending it instead polls point values in
 * two alternating halves. screenTimer_Tick copies _ioPoints into local lists and pushes them to
 * the widgets, and every access to the shared buffers is guarded by lock(this).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Zalnemex.Protocols.Kf.KFPackets;
using RtuAdmin.App.IoScaling;

namespace RtuAdmin.App.G30SA.DiagControlsG30
{
    public class DiagCtrl_MX2 : DiagCtrl_MX
    {
        /// <summary>
        /// Six chart values, indexed from AiIdx in _ioPoints. They start at 0.0 and change only
        /// when a point yields an Int32.
        /// </summary>
        List<double> AI_AO_values;
        /// <summary>
        /// Low-nibble type codes for inputs 1-7; -1 means unknown until a value arrives.
        /// </summary>
        List<int> DI_types1_7;
        List<int> DI_types8_14;
        /// <summary>
        /// Input values are split seven and seven, matching the two parameter lists; -1 marks an
        /// input with no value yet.
        /// </summary>
        List<int> DI_values1_7;
        List<int> DI_values8_14;
        /// <summary>
        /// Output values for the eight output buttons, -1 until read back from the module.
        /// </summary>
        List<int> DO_values1_8;

        /// <summary>
        /// InitializeComponent must run first, because CustomInitialize configures the controls and
        /// starts the timers that it creates.
        /// </summary>
        public DiagCtrl_MX2(global::Zalnemex.Protocols.Kf.Kingfisher.KfInitialiser kfInit,
            int slotNumber, App.Framework.ModulePoints modPointTypes, Views.MXConfigData confData, App.Modules.Module mod)
            : base(kfInit, slotNumber, modPointTypes, confData, mod)
        {
            InitializeComponent();
            CustomInitialize();
            return;
        }

        /// <summary>
        /// Builds the per-output mode table, the widget configuration, the chart scaling and the
        /// shared point buffers, then starts communication only if the protocol is ready.
        /// </summary>
        private void CustomInitialize()
        {
            //init ioPoint list
            doConf = new DOOutputType[8];
            String doModeStr;
            for (int i = 0; i < doConf.Length; i++)
            {
                try
                {
                    doModeStr = "N";
                    if (_confData != null)
                    {
                        // Takes one character per output. A null string, or one shorter than eight
                        // characters, throws here, and the catch falls back to Normal. For
                        // example, "NFP" gives Normal, Frequency and Pulse for outputs 0-2 and
                        // Normal for outputs 3-7.
                        doModeStr = _confData.doOutputMode.Substring(i, 1);
                    }
                    if (doModeStr.Equals("F"))
                    {
                        doConf[i] = DOOutputType.Frequency;
                    }
                    else if (doModeStr.Equals("P"))
                    {
                        doConf[i] = DOOutputType.Pulse;
                    }
                    else
                    {
                        doConf[i] = DOOutputType.Normal;
                    }
                }
                catch
                {
                    doConf[i] = DOOutputType.Normal;
                }
            }
            //init arrays
            AI_AO_values = new List<double>();
            for (int i = 0; i < 6; i++)
            {
                AI_AO_values.Add(0.0);
            }
            List<ChartSettings> chartList = new List<ChartSettings>();
            // Each chart starts from the 0.0 placeholders and is shown on a 0-100 % scale.
            chartList.Add(new ChartSettings("AI1", "%", AI_AO_values[0], 0, 100, ParAlgorithm.CalcMxPercentage, false, 0));
            chartList.Add(new ChartSettings("AI2", "%", AI_AO_values[1], 0, 100, ParAlgorithm.CalcMxPercentage, false, 0));
            chartList.Add(new ChartSettings("AI3", "%", AI_AO_values[2], 0, 100, ParAlgorithm.CalcMxPercentage, false, 0));
            chartList.Add(new ChartSettings("AI4", "%", AI_AO_values[3], 0, 100, ParAlgorithm.CalcMxPercentage, false, 0));
            chartList.Add(new ChartSettings("AI5", "%", AI_AO_values[4], 0, 100, ParAlgorithm.CalcMxPercentage, false, 0));
            chartList.Add(new ChartSettings("AI6", "%", AI_AO_values[5], 0, 100, ParAlgorithm.CalcMxPercentage, false, 0));
            paramChart1.SetParConfig(chartList, false, false);
            // Scaling items are attached only when a module object was supplied; otherwise the
            // chart keeps its default scaling.
            if (_module != null)
            {
                List<App.IoScaling.IoScalingItem> scaleItems = _module.GetIoScalingItems(App.Framework.IoType.Ai);
                paramChart1.Scaling = scaleItems;
            }

            DI_values1_7 = new List<int>();
            DI_values8_14 = new List<int>();
            DO_values1_8 = new List<int>();
            DI_types1_7 = new List<int>();
            DI_types8_14 = new List<int>();
            // Sentinel values let the lists show invalid or unknown states before the first poll
            // completes.
            for (int i = 0; i < 8; i += 1)
            {
                DO_values1_8.Add(-1);  // -1 == INVALID
            }
            for (int i = 0; i < 7; i += 1)
            {
                DI_values1_7.Add(-1);  // -1 == INVALID
                DI_values8_14.Add(-1);
                DI_types1_7.Add(-1);  // -1 == UNKNOWN
                DI_types8_14.Add(-1);
            }
            // DI1-7.
            List<ListParData> diListParData = MakeParData_DI(0, 7, DI_values1_7);
            parListDI1_8.SetParConfig(diListParData);
            // DI8-14
            List<ListParData> diListParData2 = MakeParData_DI(7, 7, DI_values8_14);
            parListDI9_16.SetParConfig(diListParData2);
            // DO.
            List<ListParData> doListParData = new List<ListParData>();
            for (int i = 0; i < 8; i += 1)
            {
                String label = GetIoPointLabel(i);
                ListParData didoItem = null;
                switch (doConf[i])
                {
                    // In frequency mode, outputs 0-3 use a text button with a 0-10000 range.
                    // Outputs 4-7 use a dropdown limited to 0-500 and filled from GetFreqList.
                    case DOOutputType.Frequency:
                        if (i < 4)
                        {
                            didoItem = new ListParData(i, ListParType.ButtonText, label, DO_values1_8[i], _onOffDict, 0, 10000);
                        }
                        else
                        {
                            didoItem = new ListParData(i, ListParType.ButtonDropdown, label, DO_values1_8[i], _onOffDict, 0, 500, ParamList.GetFreqList());
                        }
                        break;
                    // In Normal mode, the output is a plain on/off image button with no numeric
                    // range.
                    case DOOutputType.Normal:
                        didoItem = new ListParData(i, ListParType.ButtonImageText, label, DO_values1_8[i], _onOffDict);

                        break;
                    // In Pulse mode, the output takes a number from 1 to 16000 rather than a
                    // toggle.
                    case DOOutputType.Pulse:
                        didoItem = new ListParData(i, ListParType.ButtonText, label, DO_values1_8[i], _onOffDict, 1, 16000);
                        break;
                }

                // doConf holds only the three cases handled above, so an item is added for every
                // output.
                doListParData.Add(didoItem);
            }
            parListDO1_8.SetParConfig(doListParData);
            // Toggle clicks and numeric entries go to separate handlers, and both only mark
            // _ioPointsTemp for commTimer_Tick to send.
            parListDO1_8.ListParValueChanged += new EventHandler<ListParEventArgs>(parListDO1_8_ListParValueChanged);
            parListDO1_8.ListParIntValueChanged += new EventHandler<ListParEventArgs>(parListDO1_8_ListParIntValueChanged);

            //init ioPoint list
            _ioPoints = new List<IOPoint>(32);
            _ioPointsTemp = new List<global::Zalnemex.Protocols.Kf.Kingfisher.IOValueTemp>(32);
            for (int i = 0; i < 32; i++)
            {
                _ioPoints.Add(null);
                _ioPointsTemp.Add(null);
            }

            // Without an initialised protocol, no handler is attached and no timer runs, so the
            // widgets keep their -1 or 0.0 starting values.
            if (_KFInit.KFInitialized)
            {
                _KFInit.KFProt.KFReqIOValuesResponse += new EventHandler<KFReqIOValuesEventArgs>(this.SendIOValuesProc);
                commTimer.Start();
                screenTimer.Start();
            }
        }

        /// <summary>
        /// Each tick does one of two things. It sends at most one pending output write, or, if no
        /// write succeeded, it issues one read request for half of the points.
        /// </summary>
        void commTimer_Tick(object sender, EventArgs e)
        {
            //Stop timer so doesn't expire before we're done,
            //otherwise we could have reentrancy problems.
            //And we have to poll periodically anyway.
            commTimer.Stop();
            // A tick does nothing while _waitingForMessage shows an earlier read request still
            // outstanding.
            if (_KFInit.KFInitialized && _waitingForMessage == false)
            {
                bool valueUpdated = false;
                //is a new value to be written, (checked first to improve responsiveness)
                lock (this)
                {
                    // The loop stops at the first changed output, whether the send succeeds or
                    // fails. A failed send leaves ValueChanged set, so the same output is retried
                    // on the next tick before any read.
                    for (int i = 0; i < _modPointTypes.DoNum; i++)
                    {  // for each output
                        //If any value changed then send this immediately.
                        if (_ioPointsTemp[_modPointTypes.DoIdx + i] != null && _ioPointsTemp[_modPointTypes.DoIdx + i].ValueChanged)
                        {
                            IOPoint ioPoint = new IOPoint();
                            ioPoint.Value = _ioPointsTemp[_modPointTypes.DoIdx + i].Value;
                            ioPoint.sec = 0;
                            ioPoint.msec = 0;
                            ioPoint.flags = 0;
                            // The point type sent depends on the output's configured mode, so the
                            // module reads the value as a level, a pulse count or a frequency.
                            switch (doConf[i])
                            {
                                case DOOutputType.Normal:
                                    ioPoint.type = 19;
                                    break;
                                case DOOutputType.Pulse:
                                    ioPoint.type = 24;
                                    break;
                                case DOOutputType.Frequency:
                                    ioPoint.type = 38;
                                    break;
                            }
                            List<IOPoint> ioPointsToSend = new List<IOPoint>();
                            ioPointsToSend.Add(ioPoint);
                            // The slot number is split into its quotient and remainder by 16. For
                            // example, slot 35 is sent as 2 and 3. The point index is
                            // card-relative start plus output offset.
                            if (_KFInit.KFProt.SendIOValues((_slotNumber / 16),
                                            (_slotNumber % 16),
                                            _modPointTypes.CardStartIndex + _modPointTypes.DoIdx + i, 1, ioPointsToSend))
                            {
                                //if no error then mark as updated
                                _ioPointsTemp[_modPointTypes.DoIdx + i].ValueChanged = false;
                                valueUpdated = true;
                                break;
                            }
                            //if there is an error then exit the loop
                            break;
                        }
                    }
                }
                //else is at least one value to be read,  
                //we toggle front and back sets of 16 values
                //as both are behind the same message
                if (!valueUpdated)
                {
                    // The two halves alternate. The first request asks for 16 points from
                    // CardStartIndex, and the next asks for the rest starting 16 points later. For
                    // example, with 14 inputs, 8 outputs and 6 analog points, the rest is 28 - 16
                    // = 12 points.
                    if (_reqFirst16 == true)
                    {
                        //request the first 16
                        _waitingForMessage = _KFInit.KFProt.RegIOValues((_slotNumber / 16),
                                                            (_slotNumber % 16), _modPointTypes.CardStartIndex, 16);
                    }
                    else
                    {
                        int point2 = _modPointTypes.CardStartIndex + 16;
                        _waitingForMessage = _KFInit.KFProt.RegIOValues((_slotNumber / 16),
                                                            (_slotNumber % 16), point2, _modPointTypes.DiNum + _modPointTypes.DoNum + _modPointTypes.AiNum - 16);
                    }
                    // The half is toggled only on ticks that issued a read, so a write tick does
                    // not skip a half.
                    _reqFirst16 = !_reqFirst16;
                }
            }
            //and rekick the timer
            commTimer.Start();
        }

        /// <summary>
        /// Replaces the slot with a new IOValueTemp flagged as changed, so this works even when the
        /// slot was still null.
        /// </summary>
        void parListDO1_8_ListParIntValueChanged(object sender, ListParEventArgs e)
        {
            lock (this)
            {
                //Parameter changed so set flag,
                //which causes values to be sent to module
                _ioPointsTemp[_modPointTypes.DoIdx + e.ParNumber] = new global::Zalnemex.Protocols.Kf.Kingfisher.IOValueTemp(e.ParValue, true);
            }
        }

        /// <summary>
        /// Inverts the current buffered value of the clicked output: a nonzero value becomes false
        /// and zero becomes true. Nothing happens while that slot is null.
        /// </summary>
        void parListDO1_8_ListParValueChanged(object sender, ListParEventArgs e)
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
        /// Runs every 200 ms. The timer is stopped while the tick runs, so a slow update cannot
        /// overlap the next tick.
        /// </summary>
        void screenTimer_Tick(object sender, EventArgs e)
        {
            screenTimer.Stop();

            //Get latest values and update screen.
            Int32 value;
            lock (this)
            {
                //Copy values.
                for (int i = 0; i < AI_AO_values.Count; i++)
                {
                    // A channel keeps its previous value when its point is null or cannot yield an
                    // Int32.
                    if (_ioPoints[_modPointTypes.AiIdx + i] != null && _ioPoints[_modPointTypes.AiIdx + i].GetInt32Value(out value))
                    {
                        AI_AO_values[i] = (double)value;
                    }
                }


                for (int i = 0; i < DI_values1_7.Count; i++)
                {
                    if (_ioPoints[_modPointTypes.DiIdx + i] != null && _ioPoints[_modPointTypes.DiIdx + i].GetInt32Value(out value))
                    {
                        DI_values1_7[i] = value;
                        // Only the low four bits of the point type are kept; for example, a type
                        // of 0x23 is stored as 3.
                        DI_types1_7[i] = (int)((_ioPoints[_modPointTypes.DiIdx + i].type) & 0x00000000F);

                    }
                }
                for (int i = 0; i < DI_values8_14.Count; i++)
                {
                    // The second input list reads buffer slots seven beyond DiIdx, matching the
                    // offset used when the list was built.
                    if (_ioPoints[_modPointTypes.DiIdx + i + 7] != null && _ioPoints[_modPointTypes.DiIdx + i + 7].GetInt32Value(out value))
                    {
                        DI_values8_14[i] = value;
                        DI_types8_14[i] = (int)((_ioPoints[_modPointTypes.DiIdx + i + 7].type) & 0x00000000F);
                    }
                }
                for (int i = 0; i < DO_values1_8.Count; i++)
                {
                    if (_ioPoints[_modPointTypes.DoIdx + i] != null && _ioPoints[_modPointTypes.DoIdx + i].GetInt32Value(out value))
                    {
                        DO_values1_8[i] = value;
                    }
                }
            } //unlock

            // The widgets are updated after the lock is released, using the copied lists, so UI
            // redraws never hold the lock that the handlers and commTimer_Tick share.
            paramChart1.SetValues(AI_AO_values);
            parListDI1_8.SetParValuesTypes(DI_values1_7, DI_types1_7);
            parListDI9_16.SetParValuesTypes(DI_values8_14, DI_types8_14);
            parListDO1_8.SetParValues(DO_values1_8);
            screenTimer.Start();
            return;
        }

        /// <summary>
        /// Stops both timers before detaching handlers, so no tick runs against a half-disposed
        /// control. The response handler is removed under the same condition used to add it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                screenTimer.Stop();
                commTimer.Stop();
                // Removing a new delegate with the same target and method detaches the one added
                // in CustomInitialize.
                parListDO1_8.ListParValueChanged -= new EventHandler<ListParEventArgs>(parListDO1_8_ListParValueChanged);
                parListDO1_8.ListParIntValueChanged -= new EventHandler<ListParEventArgs>(parListDO1_8_ListParIntValueChanged);
                if (_KFInit.KFInitialized)
                {
                    _KFInit.KFProt.KFReqIOValuesResponse -= new EventHandler<KFReqIOValuesEventArgs>(this.SendIOValuesProc);
                }
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        protected void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.commTimer = new System.Windows.Forms.Timer(this.components);
            this.screenTimer = new System.Windows.Forms.Timer(this.components);
            this.parListDI1_8 = new RtuAdmin.App.ParamList();
            this.parListDI9_16 = new RtuAdmin.App.ParamList();
            this.parListDO1_8 = new RtuAdmin.App.ParamList();
            this.paramChart1 = new RtuAdmin.App.ParamChart();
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
            this.tabControl1.TabIndex = 9;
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
            // commTimer
            // 
            this.commTimer.Tick += new System.EventHandler(this.commTimer_Tick);
            // 
            // screenTimer
            // 
            this.screenTimer.Interval = 200;
            this.screenTimer.Tick += new System.EventHandler(this.screenTimer_Tick);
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
            // parListDO1_8
            // 
            this.parListDO1_8.Location = new System.Drawing.Point(17, 20);
            this.parListDO1_8.Name = "parListDO1_8";
            this.parListDO1_8.Size = new System.Drawing.Size(153, 240);
            this.parListDO1_8.TabIndex = 1;
            // 
            // paramChart1
            // 
            this.paramChart1.Location = new System.Drawing.Point(14, 19);
            this.paramChart1.Name = "paramChart1";
            this.paramChart1.Size = new System.Drawing.Size(345, 271);
            this.paramChart1.TabIndex = 0;
            // 
            // DiagCtrl_MX2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "DiagCtrl_MX2";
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

        #endregion

        /// <summary>
        /// No Interval is set for this timer, so it keeps the WinForms default of 100 ms.
        /// </summary>
        private System.Windows.Forms.Timer commTimer;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private RtuAdmin.App.ParamList parListDI1_8;
        private RtuAdmin.App.ParamList parListDI9_16;
        private RtuAdmin.App.ParamList parListDO1_8;
        private RtuAdmin.App.ParamChart paramChart1;
        private System.Windows.Forms.Timer screenTimer;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
    }
}
