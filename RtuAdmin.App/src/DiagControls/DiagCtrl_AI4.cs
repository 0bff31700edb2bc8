using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IoScaling;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.KFPackets;

namespace RtuAdmin.App.DiagControls
{
    /// <summary>
    /// Diagnostic panel for an analogue input card: it polls the card's points and shows each
    /// analogue input as a bar (0 to 100 % beside 4 to 20 mA), scaled by the module's IO scaling.
    /// </summary>
    public class DiagCtrl_AI4 : DiagCtrl
    {
        private List<double> _aiValues;
        private IContainer components;
        private Timer commTimer;
        private Timer screenTimer;
        private ParamChart paramChart1;

        public DiagCtrl_AI4(KfInitialiser kfInit, int slotNumber, ModulePoints modPointTypes, RtuAdmin.App.Modules.Module mod)
            : base(kfInit, slotNumber, modPointTypes, mod)
        {
            InitializeComponent();
            CustomInitialize();
        }

        private void CustomInitialize()
        {
            _aiValues = new List<double>();
            var chartSettings = new List<ChartSettings>();
            for (var i = 0; i < _modPointTypes.AiNum; i++)
            {
                _aiValues.Add(0);
                chartSettings.Add(new ChartSettings("AI" + (i + 1), "%", 0, 0, 100, ParAlgorithm.CalcPercentage, false, 0, 4.0, 20.0, "mA"));
            }
            paramChart1.SetParConfig(chartSettings, false, true);

            if (_module != null)
            {
                List<IoScalingItem> scaling = _module.GetIoScalingItems(IoType.Ai);
                paramChart1.Scaling = scaling;
            }

            _ioPoints = new List<IOPoint>(32);
            _ioPointsTemp = new List<IOValueTemp>(32);
            for (var i = 0; i < 32; i++)
            {
                _ioPoints.Add(null);
                _ioPointsTemp.Add(null);
            }

            if (_KFInit.KFInitialized)
            {
                _KFInit.KFProt.KFReqIOValuesResponse += SendIOValuesProc;
                commTimer.Start();
                screenTimer.Start();
            }
        }

        private void commTimer_Tick(object sender, EventArgs e)
        {
            commTimer.Stop();
            if (_KFInit.KFInitialized && !_waitingForMessage)
            {
                _waitingForMessage = _KFInit.KFProt.RegIOValues(_slotNumber / 16, _slotNumber % 16, _modPointTypes.CardStartIndex,
                    _modPointTypes.AiNum + _modPointTypes.AoNum + _modPointTypes.DiNum + _modPointTypes.DoNum);
            }
            commTimer.Start();
        }

        private void screenTimer_Tick(object sender, EventArgs e)
        {
            screenTimer.Stop();
            lock (this)
            {
                for (var i = 0; i < _aiValues.Count; i++)
                {
                    int value;
                    if (_ioPoints[_modPointTypes.AiIdx + i] != null && _ioPoints[_modPointTypes.AiIdx + i].GetInt32Value(out value))
                    {
                        _aiValues[i] = value;
                    }
                }
            }
            paramChart1.SetValues(_aiValues);
            screenTimer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                screenTimer.Stop();
                commTimer.Stop();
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

        private void InitializeComponent()
        {
            components = new Container();
            commTimer = new Timer(components);
            screenTimer = new Timer(components);
            paramChart1 = new ParamChart();
            var tabControl1 = new TabControl();
            var tabPage1 = new TabPage();
            tabControl1.SuspendLayout();
            tabPage1.SuspendLayout();
            SuspendLayout();
            commTimer.Tick += commTimer_Tick;
            screenTimer.Interval = 200;
            screenTimer.Tick += screenTimer_Tick;
            paramChart1.Location = new Point(10, 10);
            paramChart1.Name = "paramChart1";
            paramChart1.Size = new Size(365, 330);
            tabPage1.Controls.Add(paramChart1);
            tabPage1.Location = new Point(4, 22);
            tabPage1.Name = "tabPage1";
            tabPage1.Size = new Size(386, 356);
            tabPage1.Text = "Analog Inputs";
            tabPage1.UseVisualStyleBackColor = true;
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Location = new Point(0, 0);
            tabControl1.Name = "tabControl1";
            tabControl1.Size = new Size(394, 382);
            Controls.Add(tabControl1);
            Name = "DiagCtrl_AI4";
            Size = new Size(394, 382);
            tabPage1.ResumeLayout(false);
            tabControl1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
