/*
 * Runs a diagnostic panel for four analog outputs. A chart shows each channel as a percentage on a
 * 4–20 mA scale. User edits in the chart mark entries in _ioPointsTemp, and commTimer sends at
 * most one changed point per tick. Only on ticks where nothing was sent does it request all of the
 * card's point values. screenTimer copies integer values from _ioPoints into AO_values and pushes
 * them to the chart, and both buffers are touched only under lock(this).
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IoScaling;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.KFPackets;

namespace RtuAdmin.App.DiagControls
{
  public class DiagCtrl_AO2 : DiagCtrl
  {
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Four chart values, one per channel; the index matches the offset from AoIdx used by both
    /// timers.
    /// </summary>
    private List<double> AO_values;
    private Timer commTimer;
    private GroupBox groupBox2;
    private GroupBox groupBox3;
    private Label label1;
    private ParamChart paramChart1;
    private Timer screenTimer;
    private TabControl tabControl1;
    private TabPage tabPage1;

    public DiagCtrl_AO2(KfInitialiser kfInit, int slotNumber, ModulePoints modPointTypes, RtuAdmin.App.Modules.Module mod)
      : base(kfInit, slotNumber, modPointTypes, mod)
    {
      InitializeComponent();

      CustomInitialize();
    }

    void CustomInitialize()
    {
      AO_values = new List<double>();
      AO_values.Add(0);
      AO_values.Add(0);
      AO_values.Add(0);
      AO_values.Add(0);

      List<ChartSettings> chartSettings = new List<ChartSettings>();
      // Each channel shows 0–100 % computed by CalcPercentage against a 4.0–20.0 mA range,
      // starting from the current AO_values entry (0).
      chartSettings.Add(new ChartSettings("1", "%", AO_values[0], 0, 100, ParAlgorithm.CalcPercentage, true, 0, 4.0, 20.0, "mA"));
      chartSettings.Add(new ChartSettings("2", "%", AO_values[1], 0, 100, ParAlgorithm.CalcPercentage, true, 0, 4.0, 20.0, "mA"));
      chartSettings.Add(new ChartSettings("3", "%", AO_values[2], 0, 100, ParAlgorithm.CalcPercentage, true, 0, 4.0, 20.0, "mA"));
      chartSettings.Add(new ChartSettings("4", "%", AO_values[3], 0, 100, ParAlgorithm.CalcPercentage, true, 0, 4.0, 20.0, "mA"));
      paramChart1.SetParConfig(chartSettings, false, true);
      paramChart1.ChartParValueChanged += new EventHandler<ChartParEventArgs>(paramChart1_ChartParValueChanged);

      if (_module != null)
      {
        List<IoScalingItem> scaling = _module.GetIoScalingItems(IoType.Ao);
        paramChart1.Scaling = scaling;
      }

      // Setup arrays
      _ioPoints = new List<IOPoint>(32);
      _ioPointsTemp = new List<IOValueTemp>(32);

      for (int I = 0; I < 32; ++I)
      {
        _ioPoints.Add(null);
        _ioPointsTemp.Add(null);
      }

      // Subscription and both timers depend on initialisation at construction time, so an
      // uninitialised protocol leaves the panel static.
      if (_KFInit.KFInitialized)
      {
        _KFInit.KFProt.KFReqIOValuesResponse += new EventHandler<KFReqIOValuesEventArgs>(SendIOValuesProc);

        commTimer.Start();
        screenTimer.Start();
      }

    }

    private void commTimer_Tick(object sender, EventArgs e)
    {
      // Stopped while working and restarted at the end, even when nothing was done, so ticks never
      // pile up behind a slow send.
      commTimer.Stop();
      
      if (_KFInit.KFInitialized && !_waitingForMessage)
      {
        bool modified = false;

        lock (this)
        {
          for (int I = 0; I < _modPointTypes.AoNum; ++I)
          {
            // Check if value has changed
            if (_ioPointsTemp[_modPointTypes.AoIdx + I] != null && _ioPointsTemp[_modPointTypes.AoIdx + I].ValueChanged)
            {
              IOPoint temp = new IOPoint();
              temp.Value = _ioPointsTemp[_modPointTypes.AoIdx + I].Value;
              temp.sec = 0;
              temp.msec = 0;
              temp.flags = 0;
              temp.type = 1;

              List<IOPoint> list = new List<IOPoint>();
              list.Add(temp);

              // Slot numbers split into two parts by 16, e.g. slot 37 gives 2 and 5; one point is
              // written at CardStartIndex + AoIdx + I.
              if (!_KFInit.KFProt.SendIOValues(_slotNumber / 16, _slotNumber % 16, _modPointTypes.CardStartIndex + _modPointTypes.AoIdx + I, 1, list))
              {
                // On failure ValueChanged stays set, so the same point is retried next tick.
                break;
              }
              else
              {
                _ioPointsTemp[_modPointTypes.AoIdx + I].ValueChanged = false;
                modified = true;
                // Only one point is sent per tick; further changes wait for later ticks.
                break;
              }
            }
          }
        }

        // Get the rest of the values and check if modified may have since changed from above
        if (!modified)
        {
          // Requests every AI, AO, DI and DO point from CardStartIndex. The call's result becomes
          // _waitingForMessage, which blocks further sends and requests while true.
          _waitingForMessage = _KFInit.KFProt.RegIOValues(_slotNumber / 16, _slotNumber % 16, _modPointTypes.CardStartIndex, _modPointTypes.AiNum + _modPointTypes.AoNum + _modPointTypes.DiNum + _modPointTypes.DoNum);
        }
      }

      commTimer.Start();
    }

    private void paramChart1_ChartParValueChanged(object sender, ChartParEventArgs e)
    {
      int index = e.ParNumber;
      int value = e.ParValue;

      lock (this)
      {
        // Re-check
        if (_ioPointsTemp[_modPointTypes.AoIdx + index] != null && Convert.ToInt32(_ioPointsTemp[_modPointTypes.AoIdx + index].Value) != value)
        {
          _ioPointsTemp[_modPointTypes.AoIdx + index].Value = value;
          _ioPointsTemp[_modPointTypes.AoIdx + index].ValueChanged = true;
        }
      }
    }

    private void screenTimer_Tick(object sender, EventArgs e)
    {
      screenTimer.Stop();

      lock (this)
      {
        for (int I = 0; I < AO_values.Count; ++I)
        {
          Int32 value;
          // Points whose value does not convert to Int32 leave the previous chart value in place.
          if (_ioPoints[_modPointTypes.AoIdx + I] != null && _ioPoints[_modPointTypes.AoIdx + I].GetInt32Value(out value))
          {
            AO_values[I] = value;
          }
        }
      }
      // Called outside the lock with the list just refreshed.
      paramChart1.SetValues(AO_values);

      screenTimer.Start();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        screenTimer.Stop();
        commTimer.Stop();

        paramChart1.ChartParValueChanged -= new EventHandler<ChartParEventArgs>(paramChart1_ChartParValueChanged);

        if (_KFInit.KFInitialized)
        {
          // Removed only under the same condition as it was added; a new delegate matches the
          // subscribed one by target and method.
          _KFInit.KFProt.KFReqIOValuesResponse -= new EventHandler<KFReqIOValuesEventArgs>(SendIOValuesProc);
        }
      }

      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    protected void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.label1 = new System.Windows.Forms.Label();
      this.groupBox3 = new System.Windows.Forms.GroupBox();
      this.paramChart1 = new RtuAdmin.App.ParamChart();
      this.commTimer = new System.Windows.Forms.Timer(this.components);
      this.screenTimer = new System.Windows.Forms.Timer(this.components);
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.tabPage1 = new System.Windows.Forms.TabPage();
      this.groupBox2.SuspendLayout();
      this.groupBox3.SuspendLayout();
      this.tabControl1.SuspendLayout();
      this.tabPage1.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox2
      // 
      this.groupBox2.Controls.Add(this.label1);
      this.groupBox2.Location = new System.Drawing.Point(9, 315);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.Size = new System.Drawing.Size(365, 53);
      this.groupBox2.TabIndex = 3;
      this.groupBox2.TabStop = false;
      this.groupBox2.Text = "Description";
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(7, 17);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(345, 31);
      this.label1.TabIndex = 1;
      this.label1.Text = "Select the required channel entry to change its value.";
      // 
      // groupBox3
      // 
      this.groupBox3.Controls.Add(this.paramChart1);
      this.groupBox3.Location = new System.Drawing.Point(10, 10);
      this.groupBox3.Name = "groupBox3";
      this.groupBox3.Size = new System.Drawing.Size(365, 297);
      this.groupBox3.TabIndex = 4;
      this.groupBox3.TabStop = false;
      this.groupBox3.Text = "Analog Outputs";
      // 
      // paramChart1
      // 
      this.paramChart1.Location = new System.Drawing.Point(10, 20);
      this.paramChart1.Name = "paramChart1";
      this.paramChart1.Row3Title = "";
      this.paramChart1.ShowExtra = false;
      this.paramChart1.ShowRow3 = false;
      this.paramChart1.Size = new System.Drawing.Size(342, 267);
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
      // tabControl1
      // 
      this.tabControl1.Controls.Add(this.tabPage1);
      this.tabControl1.Location = new System.Drawing.Point(0, 0);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.Size = new System.Drawing.Size(394, 408);
      this.tabControl1.TabIndex = 6;
      // 
      // tabPage1
      // 
      this.tabPage1.Controls.Add(this.groupBox3);
      this.tabPage1.Controls.Add(this.groupBox2);
      this.tabPage1.Location = new System.Drawing.Point(4, 22);
      this.tabPage1.Name = "tabPage1";
      this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
      this.tabPage1.Size = new System.Drawing.Size(386, 382);
      this.tabPage1.TabIndex = 0;
      this.tabPage1.Text = "Status";
      this.tabPage1.UseVisualStyleBackColor = true;
      // 
      // DiagCtrl_AO2
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tabControl1);
      this.Name = "DiagCtrl_AO2";
      this.Size = new System.Drawing.Size(394, 408);
      this.groupBox2.ResumeLayout(false);
      this.groupBox3.ResumeLayout(false);
      this.tabControl1.ResumeLayout(false);
      this.tabPage1.ResumeLayout(false);
      this.ResumeLayout(false);

    }

  }
}
