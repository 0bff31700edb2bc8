/*
 * Runs a diagnostic panel for one I/O module in a slot: it shows the module's live readings on a
 * Status tab and a Charging tab, and lets the user toggle one digital output. Two timers drive it.
 * commTimer either sends one pending output change or asks for a fresh read of all the card's
 * points, and the read reply goes to the inherited SendIOValuesProc. screenTimer copies chosen
 * entries from _ioPoints into value lists and pushes those lists to the widgets. The button
 * handler only edits _ioPointsTemp, which commTimer later sends. Access to the shared point lists
 * is serialised with lock(this).
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Threading;

using RtuAdmin.App.DiagControls;

using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Protocols.Kf.Kingfisher;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Modules;

namespace RtuAdmin.App.G30SA.DiagControlsG30
{
    public class DiagCtrl_ACR : DiagCtrl
    {
        /// <summary>
        /// Holds the three power digital inputs in display order; -1 means no reading yet and shows
        /// as empty text.
        /// </summary>
        List<int> PowerDI_values;
        List<int> ManualDO_values;
        /// <summary>
        /// Holds values for paramChart1 in the same order as its ChartSettings entries (VSup, ISrc,
        /// Temp); AI_AO_values2 holds IBat and ExtTemp for parChartCharging.
        /// </summary>
        List<double> AI_AO_values;
        List<int> DI_Charging_values;
        List<int> AI_Charging_values;
        List<double> AI_AO_values2;
        private System.ComponentModel.IContainer components;
        private GroupBox groupBox2;
        private ParamList parListPower;
        private GroupBox groupBox3;
        private Label label2;
        private GroupBox groupBox4;
        private ParamList parListManual;
        private GroupBox groupBox1;
        private ParamChart paramChart1;
        private System.Windows.Forms.Timer commTimer;
        private System.Windows.Forms.Timer screenTimer;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private GroupBox groupBox6;
        private Label label1;
        private GroupBox groupBox5;
        private ParamList parListCharging;
        private GroupBox groupBox7;
        private ParamChart parChartCharging;

        /// <summary>
        /// InitializeComponent must run first, because CustomInitialize configures the list and
        /// chart controls it creates.
        /// </summary>
        public DiagCtrl_ACR(KfInitialiser kfInit, int slotNumber, ModulePoints modPointTypes, Module mod)
            : base(kfInit, slotNumber, modPointTypes, mod)
        {
            InitializeComponent();
            CustomInitialize();
        }
        private void CustomInitialize()
        {
            //setup list of power displayed params
            PowerDI_values = new List<int>();
            // Each -1 placeholder matches the -1 key in the text dictionaries below, so nothing is
            // shown until screenTimer_Tick reads a value.
            PowerDI_values.Add(-1);//DC Out
            PowerDI_values.Add(-1);//DC Aux
            PowerDI_values.Add(-1);//Power AC
            List<ListParData> pData1 = new List<ListParData>();
            Dictionary<int, string> dpv1 = new Dictionary<int, string>();
            dpv1.Add(0, "OFF");
            dpv1.Add(1, "OK");
            dpv1.Add(-1, "");
            // The dictionary maps the raw point value to the text shown next to the label: 0 gives
            // "OFF", 1 gives "OK".
            pData1.Add(new ListParData(0, ListParType.LabelImageText, "DC Output", -1, dpv1));

            Dictionary<int, string> dpv2 = new Dictionary<int, string>();
            dpv2.Add(0, "OFF");
            dpv2.Add(1, "OK");
            dpv2.Add(-1, "");
            pData1.Add(new ListParData(1, ListParType.LabelImageText, "DC Aux Stat", -1, dpv2));

            Dictionary<int, string> dpv3 = new Dictionary<int, string>();
            dpv3.Add(0, "OFF");
            dpv3.Add(1, "ON");
            dpv3.Add(-1, "");
            pData1.Add(new ListParData(2, ListParType.LabelImageText, "Power Input", -1, dpv3));
            parListPower.SetParConfig(pData1);

            //setup list of manual params
            ManualDO_values = new List<int>();
            // screenTimer_Tick fills this from the digital output at DoIdx + 2.
            ManualDO_values.Add(-1);//Aux DC
            List<ListParData> pData2 = new List<ListParData>();
            Dictionary<int, string> dpv6 = new Dictionary<int, string>();
            dpv6.Add(0, "OFF");
            dpv6.Add(1, "ON");
            dpv6.Add(-1, "");
            // The button handler toggles the point at DoIdx + e.ParNumber, while the display reads
            // DoIdx + 2, so a press acts on the shown output only when ParNumber is 2.
            pData2.Add(new ListParData(2, ListParType.ButtonImageText, "Aux DC", -1, dpv6));

            parListManual.SetParConfig(pData2);

            //subscribe to manual events and set up event handling for them
            parListManual.ListParValueChanged += new EventHandler<ListParEventArgs>(parListManual_ListParValueChanged);

            //setup list of parameters for display on chart
            AI_AO_values = new List<double>();
            //watch that indices for these match up with io point positions in system and indices in IOPoints
            AI_AO_values.Add(0.0);
            // The index sources are 0 from AiIdx, 1 from AiIdx + 1 and 2 from AiIdx + 3; adding or
            // reordering chart entries needs matching changes here and in screenTimer_Tick.
            AI_AO_values.Add(0.0);
            AI_AO_values.Add(0.0);

            //setup list of parameters for display on chart
            AI_AO_values2 = new List<double>();
            //watch that indices for these match up with io point positions in system and indices in IOPoints
            AI_AO_values2.Add(0.0);
            AI_AO_values2.Add(0.0);

            List<ChartSettings> cData = new List<ChartSettings>();
            cData.Add(new ChartSettings("VSup", "Volts", 0.0, 0, 32, ParAlgorithm.DivideBy1000, false, 1, 0.5));
            cData.Add(new ChartSettings("ISrc", "Amps", 0.0, -4, 4, ParAlgorithm.DivideBy1000, false, 2, 0.05));
            cData.Add(new ChartSettings("Temp", "Deg C", 0.0, -20, 80, ParAlgorithm.DivideBy100, false, 1, 0.5));
            paramChart1.SetParConfig(cData, true, true);

            DI_Charging_values = new List<int>();
            // This value is filled from the digital input at DiIdx + 3.
            DI_Charging_values.Add(-1);//Charge
            List<ListParData> pData5 = new List<ListParData>();
            Dictionary<int, string> dpv7 = new Dictionary<int, string>();
            dpv7.Add(0, "None");
            dpv7.Add(1, "Charge");
            dpv7.Add(-1, "");
            pData5.Add(new ListParData(3, ListParType.LabelImageText, "Charge", -1, dpv7));
            parListCharging.SetParConfig(pData5);

            AI_Charging_values = new List<int>();
            //watch that indices for these match up with io point positions in system and indices in IOPoints
            AI_Charging_values.Add(0);
            AI_Charging_values.Add(0);

            List<ChartSettings> cData2 = new List<ChartSettings>();
            // IBat is read from AiIdx + 2 and ExtTemp from AiIdx + 4.
            cData2.Add(new ChartSettings("IBat", "Amps", 0.0, -4, 4, ParAlgorithm.DivideBy1000, false, 2, 0.05));
            cData2.Add(new ChartSettings("ExtTemp", "Deg C", 0.0, -20, 80, ParAlgorithm.DivideBy100, false, 1, 0.5));
            parChartCharging.SetParConfig(cData2, true, true);

            // The 32 slots are filled with null so that indexed access by the Ai/Di/Do offsets
            // works from the start; a null entry means "no value yet", and both timers skip it.
            // Every offset used here must stay below 32.
            _ioPoints = new List<IOPoint>(32);
            _ioPointsTemp = new List<IOValueTemp>(32);
            for (int i = 0; i < 32; i++)
            {
                _ioPoints.Add(null);
                _ioPointsTemp.Add(null);
            }

            //Subscribe to communications events if communications successfully created
            if (_KFInit.KFInitialized)
            {
                // Without an initialised protocol nothing is subscribed and neither timer starts,
                // so the panel keeps its placeholder values.
                _KFInit.KFProt.KFReqIOValuesResponse += new EventHandler<KFReqIOValuesEventArgs>(SendIOValuesProc);
                commTimer.Start();
                screenTimer.Start();
            }
        }
        private void commTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped during the handler and restarted at the end, so a slow send
            // cannot overlap the next tick.
            commTimer.Stop();
            //this stuff is checking for changes made in the control to send remote updates
            //this is why we need to hold copies of the io points in the control because we send off changes
            //and might not get them back immediately so if we just used the old point values they
            //could revert back to old values unless we save the new values in temp variables and bundle any
            //changed io point values back to their true io point values.
            bool foundChange = false;
            // While a read request is outstanding, no write or new read is issued.
            if (_KFInit.KFInitialized && !_waitingForMessage)
            {
                lock (this)
                {
                    // This scans the digital outputs in order for the first one the user has
                    // changed.
                    for (int i = 0; i < _modPointTypes.DoNum; i++)
                    {
                        if (_ioPointsTemp[_modPointTypes.DoIdx + i] != null)
                        {
                            if (_ioPointsTemp[_modPointTypes.DoIdx + i].ValueChanged)
                            {
                                IOPoint ioPoint = new IOPoint();
                                ioPoint.Value = _ioPointsTemp[_modPointTypes.DoIdx + i].Value;
                                ioPoint.sec = 0;
                                ioPoint.msec = 0;
                                ioPoint.flags = 0;
                                ioPoint.type = (int)IoTypeIds.DigOP;
                                List<IOPoint> tempPoints = new List<IOPoint>();
                                tempPoints.Add(ioPoint);

                                // The slot number is split into two parts, for example slot 35
                                // gives 35 / 16 = 2 and 35 % 16 = 3. The point index is absolute
                                // on the card, and exactly one point is written.
                                if (_KFInit.KFProt.SendIOValues(_slotNumber / 16, _slotNumber % 16, _modPointTypes.CardStartIndex + _modPointTypes.DoIdx + i, 1, tempPoints))
                                {
                                    // The flag is cleared only when the send is accepted, so a
                                    // failed send is retried on a later tick.
                                    _ioPointsTemp[_modPointTypes.DoIdx + i].ValueChanged = false;
                                    foundChange = true;
                                }
                                // The loop stops after the first changed point whether or not the
                                // send worked, which limits it to at most one write per tick.
                                break;
                            }
                        }
                    }
                }
                if (!foundChange)
                {
                    // The read runs only on ticks with no successful write. It asks for every
                    // point of the card, counted from CardStartIndex, and its return value decides
                    // whether later ticks wait.
                    _waitingForMessage = _KFInit.KFProt.RegIOValues(_slotNumber / 16, _slotNumber % 16, _modPointTypes.CardStartIndex, _modPointTypes.AiNum + _modPointTypes.AoNum + _modPointTypes.DiNum + _modPointTypes.DoNum);
                }
            }
            commTimer.Start();
        }
        private void parListManual_ListParValueChanged(object sender, ListParEventArgs e)
        {
            int parNumber = e.ParNumber;
            lock (this)
            {
                // A click on a point that has not been received yet is ignored.
                if (_ioPointsTemp[_modPointTypes.DoIdx + parNumber] != null)
                {
                    //boolean values passed between widgets and io points are 1 or 0 integers therefore need to convert to boolean
                    //to use a not operator and then store the result back into the io point
                    _ioPointsTemp[_modPointTypes.DoIdx + parNumber].Value = !Convert.ToBoolean(_ioPointsTemp[_modPointTypes.DoIdx + parNumber].Value);
                    _ioPointsTemp[_modPointTypes.DoIdx + parNumber].ValueChanged = true;
                }
            }
        }
        private void screenTimer_Tick(object sender, EventArgs e)
        {
            // This uses the same stop and restart pattern as commTimer_Tick, which keeps ticks
            // from stacking.
            screenTimer.Stop();

            int valInt;
            double valFloat;
            lock (this)
            {
                // Each reading is copied only if its point exists and the conversion succeeds;
                // otherwise the previous value or placeholder stays on screen.
                if (_ioPoints[_modPointTypes.DiIdx] != null)
                {
                    if (_ioPoints[_modPointTypes.DiIdx].GetInt32Value(out valInt))
                    {
                        PowerDI_values[0] = valInt;
                    }
                }
                if (_ioPoints[_modPointTypes.DiIdx + 1] != null)
                {
                    if (_ioPoints[_modPointTypes.DiIdx + 1].GetInt32Value(out valInt))
                    {
                        PowerDI_values[1] = valInt;
                    }
                }
                if (_ioPoints[_modPointTypes.DiIdx + 2] != null)
                {
                    if (_ioPoints[_modPointTypes.DiIdx + 2].GetInt32Value(out valInt))
                    {
                        PowerDI_values[2] = valInt;
                    }
                }
                if (_ioPoints[_modPointTypes.DoIdx + 2] != null)
                {
                    if (_ioPoints[_modPointTypes.DoIdx + 2].GetInt32Value(out valInt))
                    {
                        ManualDO_values[0] = valInt;
                    }
                }

                if (_ioPoints[_modPointTypes.AiIdx] != null)
                {
                    if (_ioPoints[_modPointTypes.AiIdx].GetFloatValue(out valFloat))
                    {
                        AI_AO_values[0] = valFloat;
                    }
                }
                if (_ioPoints[_modPointTypes.AiIdx + 1] != null)
                {
                    if (_ioPoints[_modPointTypes.AiIdx + 1].GetFloatValue(out valFloat))
                    {
                        // ISrc readings outside ±32768 are shown as 0.0; for example, a raw 40000
                        // is displayed as zero rather than being passed to the chart.
                        if ((valFloat < -32768.0) ||
                            (valFloat > 32768.0))
                        {
                            valFloat = 0.0;
                        }
                        AI_AO_values[1] = valFloat;
                    }
                }
                // The third status-chart value comes from AiIdx + 3, because AiIdx + 2 feeds the
                // charging chart below.
                if (_ioPoints[_modPointTypes.AiIdx + 3] != null)
                {
                    if (_ioPoints[_modPointTypes.AiIdx + 3].GetFloatValue(out valFloat))
                    {
                        AI_AO_values[2] = valFloat;
                    }
                }
                if (_ioPoints[_modPointTypes.DiIdx + 3] != null)
                {
                    if (_ioPoints[_modPointTypes.DiIdx + 3].GetInt32Value(out valInt))
                    {
                        DI_Charging_values[0] = valInt;
                    }
                }
                if (_ioPoints[_modPointTypes.AiIdx + 2] != null)
                {
                    if (_ioPoints[_modPointTypes.AiIdx + 2].GetFloatValue(out valFloat))
                    {
                        AI_AO_values2[0] = valFloat;
                    }
                }
                if (_ioPoints[_modPointTypes.AiIdx + 4] != null)
                {
                    if (_ioPoints[_modPointTypes.AiIdx + 4].GetFloatValue(out valFloat))
                    {
                        AI_AO_values2[1] = valFloat;
                    }
                }
            }
            // The widgets are updated after the lock is released, using the values copied while it
            // was held.
            parListPower.SetParValues(PowerDI_values);
            parListManual.SetParValues(ManualDO_values);
            paramChart1.SetValues(AI_AO_values);

            parListCharging.SetParValues(DI_Charging_values);
            parChartCharging.SetValues(AI_AO_values2);

            screenTimer.Start();
        }

        /// <summary>
        /// Ending the timers first means no tick runs while the handlers are being removed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                screenTimer.Stop();
                commTimer.Stop();

                //unsubscribe from manual events
                parListManual.ListParValueChanged -= new EventHandler<ListParEventArgs>(parListManual_ListParValueChanged);

                //Unsubscribe from communications events if communications successfully created
                if (_KFInit.KFInitialized)
                {
                    // Removing a freshly created delegate works because delegates compare equal by
                    // target and method. The check mirrors the subscription condition.
                    _KFInit.KFProt.KFReqIOValuesResponse -= new EventHandler<KFReqIOValuesEventArgs>(SendIOValuesProc);
                }
            }
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// This sets up the layout: the Status page (tabPage2) is added first and so opens as the
        /// selected tab. screenTimer refreshes every 200 ms, and commTimer keeps the WinForms
        /// default interval of 100 ms.
        /// </summary>
        protected void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.commTimer = new System.Windows.Forms.Timer(this.components);
            this.screenTimer = new System.Windows.Forms.Timer(this.components);
            this.paramChart1 = new RtuAdmin.App.ParamChart();
            this.parListPower = new RtuAdmin.App.ParamList();
            this.parListManual = new RtuAdmin.App.ParamList();
            this.parListCharging = new RtuAdmin.App.ParamList();
            this.parChartCharging = new RtuAdmin.App.ParamChart();
            this.tabControl1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(394, 408);
            this.tabControl1.TabIndex = 15;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.groupBox1);
            this.tabPage2.Controls.Add(this.groupBox2);
            this.tabPage2.Controls.Add(this.groupBox3);
            this.tabPage2.Controls.Add(this.groupBox4);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(386, 382);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Status";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.paramChart1);
            this.groupBox1.Location = new System.Drawing.Point(179, 10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(196, 301);
            this.groupBox1.TabIndex = 21;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parameters";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.parListPower);
            this.groupBox2.Location = new System.Drawing.Point(10, 10);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(160, 110);
            this.groupBox2.TabIndex = 19;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Power Supply";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Location = new System.Drawing.Point(10, 317);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(365, 53);
            this.groupBox3.TabIndex = 18;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Description";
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
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.parListManual);
            this.groupBox4.Location = new System.Drawing.Point(10, 127);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(160, 60);
            this.groupBox4.TabIndex = 20;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Manual Control";
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox5);
            this.tabPage1.Controls.Add(this.groupBox6);
            this.tabPage1.Controls.Add(this.groupBox7);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(386, 382);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Charging";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.parListCharging);
            this.groupBox5.Location = new System.Drawing.Point(10, 10);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(160, 55);
            this.groupBox5.TabIndex = 25;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Battery";
            this.groupBox5.UseCompatibleTextRendering = true;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.label1);
            this.groupBox6.Location = new System.Drawing.Point(10, 317);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(365, 53);
            this.groupBox6.TabIndex = 3;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Description";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(345, 31);
            this.label1.TabIndex = 1;
            this.label1.Text = "Displays real time values from the module and allows manual override.  Press the a" +
    "ppropriate channel button to toggle output state.";
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.parChartCharging);
            this.groupBox7.Location = new System.Drawing.Point(179, 10);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(196, 301);
            this.groupBox7.TabIndex = 24;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Parameters";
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
            // paramChart1
            // 
            this.paramChart1.Location = new System.Drawing.Point(3, 17);
            this.paramChart1.Name = "paramChart1";
            this.paramChart1.Size = new System.Drawing.Size(187, 277);
            this.paramChart1.TabIndex = 1;
            // 
            // parListPower
            // 
            this.parListPower.Location = new System.Drawing.Point(8, 18);
            this.parListPower.Name = "parListPower";
            this.parListPower.Size = new System.Drawing.Size(152, 86);
            this.parListPower.TabIndex = 0;
            // 
            // parListManual
            // 
            this.parListManual.Location = new System.Drawing.Point(8, 23);
            this.parListManual.Name = "parListManual";
            this.parListManual.Size = new System.Drawing.Size(146, 52);
            this.parListManual.TabIndex = 1;
            // 
            // parListCharging
            // 
            this.parListCharging.Location = new System.Drawing.Point(8, 18);
            this.parListCharging.Name = "parListCharging";
            this.parListCharging.Size = new System.Drawing.Size(146, 27);
            this.parListCharging.TabIndex = 23;
            // 
            // parChartCharging
            // 
            this.parChartCharging.Location = new System.Drawing.Point(3, 17);
            this.parChartCharging.Name = "parChartCharging";
            this.parChartCharging.Size = new System.Drawing.Size(187, 277);
            this.parChartCharging.TabIndex = 2;
            // 
            // DiagCtrl_ACR
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "DiagCtrl_ACR";
            this.Size = new System.Drawing.Size(394, 408);
            this.tabControl1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
