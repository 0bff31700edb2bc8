/*
 * Shows sixteen digital input states and seven counters for one module slot, refreshed from values
 * the unit sends back. commTimer requests one block of points, chosen by the selected tab, and
 * stores the result in _waitingForMessage; no new request is made while it is set. The subscribed
 * SendIOValuesProc receives the replies. screenTimer copies _ioPoints into DI_values1_8,
 * DI_values9_16 or Counters and pushes them to the controls, with lock(this) guarding the shared
 * lists against the click handlers. Nothing is polled unless the protocol was initialised when the
 * panel was built.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.KFPackets;

namespace RtuAdmin.App.DiagControls
{
  /// <summary>
  /// Diagnostic panel with sixteen digital input states on the Status tab and seven clearable
  /// counters on the Counters tab.
  /// </summary>
  public class DiagCtrl_DI10 : DiagCtrl
  {
    private System.ComponentModel.IContainer components = null;

    private Timer commTimer;
    private DiagCounterControl counterControl;
    private TabPage counterTab;
    private GroupBox groupBox1;
    private GroupBox groupBox3;
    private GroupBox groupBox4;
    private Label label1;
    private Label label2;
    private ParamList parListDI1_8;
    private ParamList parListDI9_16;
    private Timer screenTimer;
    private TabPage statusTab;
    private TabControl tabControl1;

    public DiagCtrl_DI10(KfInitialiser kfInit, int slotNumber, ModulePoints modPointTypes, RtuAdmin.App.Modules.Module mod)
      : base(kfInit, slotNumber, modPointTypes, mod)
    {
      InitializeComponent();

      CustomInitialize();
    }

    private void CustomInitialize()
    {
      // These lists hold display values, not raw points, and are read and written under lock(this)
      // by screenTimer_Tick.
      DI_values1_8 = new List<int>();
      DI_values9_16 = new List<int>();
      Counters = new List<int>();

      // -1 marks an input not yet read. It stays -1 until its point returns an Int32 value.
      for (int I = 0; I < 8; ++I)
      {
        DI_values1_8.Add(-1);
        DI_values9_16.Add(-1);
      }

      // Seven counters match counterControl.NumLineControls = 7 and the 7 points requested when
      // the second tab is selected.
      for (int I = 0; I < 7; ++I)
      {
        Counters.Add(0);
      }

      // Parameter list control - DI 1-8
      List<ListParData> listParData = MakeParData_DI(0, 8, DI_values1_8);
      parListDI1_8.SetParConfig(listParData);
      parListDI1_8.ListParValueChanged += new EventHandler<ListParEventArgs>(parListDI1_8_ListParValueChanged);

      // Parameter list control - DI 9-16
      List<ListParData> listParData2 = MakeParData_DI(8, 8, DI_values9_16);
      parListDI9_16.SetParConfig(listParData2);
      parListDI9_16.ListParValueChanged += new EventHandler<ListParEventArgs>(parListDI9_16_ListParValueChanged);

      // Setup arrays
      _ioPoints = new List<IOPoint>(32);
      _ioPointsTemp = new List<IOValueTemp>(32);

      // Thirty-two null slots let index lookups such as DiIdx + I + 8 work before any reply fills
      // them. Every reader here skips a slot that is still null.
      for (int I = 0; I < 32; ++I)
      {
        _ioPoints.Add(null);
        _ioPointsTemp.Add(null);
      }

      // Without an initialised protocol, no handler is hooked and neither timer starts, so the
      // lists keep -1 and 0. counterControl.Init below still runs either way.
      if (_KFInit.KFInitialized)
      {
        _KFInit.KFProt.KFReqIOValuesResponse += new EventHandler<KFReqIOValuesEventArgs>(SendIOValuesProc);

        commTimer.Start();
        screenTimer.Start();
      }

      // Counter tab
      Int32 startIndex = _modPointTypes.CardStartIndex + _modPointTypes.AiIdx;

      // Counters are taken from the points starting at CardStartIndex + AiIdx.
      counterControl.Init(_KFInit, startIndex, _slotNumber);
    }

    private void commTimer_Tick(object sender, EventArgs e)
    {
      // Stopping here and starting at the end measures each interval from when this tick's work is
      // done.
      commTimer.Stop();

      if (_KFInit.KFInitialized && !_waitingForMessage)
      {
        // Only the visible tab is polled. Tab 0 reads 16 points from CardStartIndex. Tab 1 reads 7
        // from CardStartIndex + 16, e.g. 116 to 122 when CardStartIndex is 100. Values on the
        // hidden tab stop updating.
        _tab = tabControl1.SelectedIndex;
        Int32 numIOs = (_tab == 0) ? 16 : 7;   // First tab has 16 digital entries, 2nd has 7 counter entries
        // The slot number is split by 16, e.g. slot 35 gives 2 and 3. A false return leaves
        // _waitingForMessage clear, so the next tick asks again.
        _waitingForMessage = _KFInit.KFProt.RegIOValues(_slotNumber / 16, (_slotNumber % 16), _modPointTypes.CardStartIndex + _tab * 16, numIOs);
      }

      commTimer.Start();
    }

    /// <summary>
    /// A click flips the stored state as a boolean and flags it changed. A click on a null slot is
    /// ignored.
    /// </summary>
    private void parListDI1_8_ListParValueChanged(object sender, ListParEventArgs e)
    {
      // e.ParNumber is used unchanged as the offset from DoIdx.
      int index = e.ParNumber;
      lock (this)
      {
        // Re-check
        if (_ioPointsTemp[_modPointTypes.DoIdx + index] != null)
        {
          // For a numeric value, Convert.ToBoolean gives true for anything nonzero, so a stored 0
          // becomes true and 1 becomes false.
          _ioPointsTemp[_modPointTypes.DoIdx + index].Value = !Convert.ToBoolean(_ioPointsTemp[_modPointTypes.DoIdx + index].Value);
          _ioPointsTemp[_modPointTypes.DoIdx + index].ValueChanged = true;
        }
      }
    }

    /// <summary>
    /// Same toggle as the handler for inputs 1 to 8, with e.ParNumber applied to the same DoIdx
    /// offset.
    /// </summary>
    private void parListDI9_16_ListParValueChanged(object sender, ListParEventArgs e)
    {
      int index = e.ParNumber;
      lock (this)
      {
        // Re-check
        if (_ioPointsTemp[_modPointTypes.DoIdx + index] != null)
        {
          _ioPointsTemp[_modPointTypes.DoIdx + index].Value = !Convert.ToBoolean(_ioPointsTemp[_modPointTypes.DoIdx + index].Value);
          _ioPointsTemp[_modPointTypes.DoIdx + index].ValueChanged = true;
        }
      }
    }

    private void screenTimer_Tick(object sender, EventArgs e)
    {
      // The timer is stopped while the refresh works and restarted at the end, so the 200 ms
      // interval counts from the end of each refresh.
      screenTimer.Stop();

      // The refresh follows the same tab choice as the comm tick, so it only copies points that
      // are being polled.
      if (tabControl1.SelectedIndex == 0)
      {
        lock (this)
        {
          // Digital entries
          for (int I = 0; I < DI_values1_8.Count; ++I)
          {
            Int32 value;
            if (_ioPoints[_modPointTypes.DiIdx + I] != null && _ioPoints[_modPointTypes.DiIdx + I].GetInt32Value(out value))
            {
              // Any Int32 returned replaces the -1 start value.
              DI_values1_8[I] = value;
            }
          }

          for (int I = 0; I < DI_values9_16.Count; ++I)
          {
            Int32 value;
            // Inputs 9 to 16 sit eight points after DiIdx.
            if (_ioPoints[_modPointTypes.DiIdx + I + 8] != null && _ioPoints[_modPointTypes.DiIdx + I + 8].GetInt32Value(out value))
            {
              DI_values9_16[I] = value;
            }
          }
        }

        // Update display
        parListDI1_8.SetParValues(DI_values1_8);
        // SetParValues runs outside the lock, so the lock is not held while the controls redraw.
        parListDI9_16.SetParValues(DI_values9_16);

      }
      else
      {
        lock (this)
        {
          // Counter entries
          for (int I = 0; I < Counters.Count; ++I)
          {
            Int32 value;
            // A counter is shown only when its point returns an Int32 value. Otherwise the control
            // keeps its last value.
            if (_ioPoints[_modPointTypes.AiIdx + I] != null && _ioPoints[_modPointTypes.AiIdx + I].GetInt32Value(out value))
            {
              Counters[I] = value;
              // Counters keeps a copy of each value shown, and counterControl is updated line by
              // line.
              counterControl.SetCounter(I, value);
            }
          }
        }
      }

      screenTimer.Start();
    }

    /// <summary>
    /// The timers are stopped first, so no further tick starts a request or refresh while the
    /// handlers are removed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        screenTimer.Stop();
        commTimer.Stop();

        // Removing a new delegate for the same method and instance removes the one added in
        // CustomInitialize.
        parListDI1_8.ListParValueChanged -= new EventHandler<ListParEventArgs>(parListDI1_8_ListParValueChanged);
        parListDI9_16.ListParValueChanged -= new EventHandler<ListParEventArgs>(parListDI9_16_ListParValueChanged);

        // This condition matches the one used when subscribing.
        if (_KFInit.KFInitialized)
        {
          _KFInit.KFProt.KFReqIOValuesResponse -= new EventHandler<KFReqIOValuesEventArgs>(SendIOValuesProc);
        }
      }

      // components owns both timers, which were created with it in InitializeComponent, so
      // disposing it disposes them.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The Status tab must stay at index 0 and Counters at index 1, since both timer ticks branch
    /// on SelectedIndex. commTimer has no Interval set, so it uses the Timer default of 100 ms.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.groupBox4 = new System.Windows.Forms.GroupBox();
      this.parListDI1_8 = new RtuAdmin.App.ParamList();
      this.parListDI9_16 = new RtuAdmin.App.ParamList();
      this.label1 = new System.Windows.Forms.Label();
      this.groupBox3 = new System.Windows.Forms.GroupBox();
      this.commTimer = new System.Windows.Forms.Timer(this.components);
      this.screenTimer = new System.Windows.Forms.Timer(this.components);
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.statusTab = new System.Windows.Forms.TabPage();
      this.counterTab = new System.Windows.Forms.TabPage();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.label2 = new System.Windows.Forms.Label();
      this.counterControl = new DiagCounterControl();
      this.groupBox4.SuspendLayout();
      this.groupBox3.SuspendLayout();
      this.tabControl1.SuspendLayout();
      this.statusTab.SuspendLayout();
      this.counterTab.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox4
      // 
      this.groupBox4.Controls.Add(this.parListDI1_8);
      this.groupBox4.Controls.Add(this.parListDI9_16);
      this.groupBox4.Location = new System.Drawing.Point(10, 10);
      this.groupBox4.Name = "groupBox4";
      this.groupBox4.Size = new System.Drawing.Size(365, 273);
      this.groupBox4.TabIndex = 8;
      this.groupBox4.TabStop = false;
      this.groupBox4.Text = "Digital Inputs";
      this.groupBox4.UseCompatibleTextRendering = true;
      // 
      // parListDI1_8
      // 
      this.parListDI1_8.Horizontal = false;
      this.parListDI1_8.Location = new System.Drawing.Point(10, 20);
      this.parListDI1_8.Name = "parListDI1_8";
      this.parListDI1_8.Size = new System.Drawing.Size(153, 240);
      this.parListDI1_8.TabIndex = 1;
      // 
      // parListDI9_16
      // 
      this.parListDI9_16.Horizontal = false;
      this.parListDI9_16.Location = new System.Drawing.Point(218, 20);
      this.parListDI9_16.Name = "parListDI9_16";
      this.parListDI9_16.Size = new System.Drawing.Size(150, 240);
      this.parListDI9_16.TabIndex = 2;
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(14, 30);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(345, 31);
      this.label1.TabIndex = 1;
      this.label1.Text = "Displays real time values from the module.";
      // 
      // groupBox3
      // 
      this.groupBox3.Controls.Add(this.label1);
      this.groupBox3.Location = new System.Drawing.Point(10, 290);
      this.groupBox3.Name = "groupBox3";
      this.groupBox3.Size = new System.Drawing.Size(365, 80);
      this.groupBox3.TabIndex = 7;
      this.groupBox3.TabStop = false;
      this.groupBox3.Text = "Description";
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
      this.tabControl1.Controls.Add(this.statusTab);
      this.tabControl1.Controls.Add(this.counterTab);
      this.tabControl1.Location = new System.Drawing.Point(0, 0);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.Size = new System.Drawing.Size(394, 408);
      this.tabControl1.TabIndex = 9;
      // 
      // statusTab
      // 
      this.statusTab.Controls.Add(this.groupBox4);
      this.statusTab.Controls.Add(this.groupBox3);
      this.statusTab.Location = new System.Drawing.Point(4, 22);
      this.statusTab.Name = "statusTab";
      this.statusTab.Padding = new System.Windows.Forms.Padding(3);
      this.statusTab.Size = new System.Drawing.Size(386, 382);
      this.statusTab.TabIndex = 0;
      this.statusTab.Text = "Status";
      this.statusTab.UseVisualStyleBackColor = true;
      // 
      // counterTab
      // 
      this.counterTab.Controls.Add(this.groupBox1);
      this.counterTab.Controls.Add(this.counterControl);
      this.counterTab.Location = new System.Drawing.Point(4, 22);
      this.counterTab.Name = "counterTab";
      this.counterTab.Size = new System.Drawing.Size(386, 382);
      this.counterTab.TabIndex = 1;
      this.counterTab.Text = "Counters";
      this.counterTab.UseVisualStyleBackColor = true;
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Location = new System.Drawing.Point(10, 316);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(365, 54);
      this.groupBox1.TabIndex = 8;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Description";
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(6, 16);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(345, 31);
      this.label2.TabIndex = 1;
      this.label2.Text = "Displays real time counter values for selected digital input channels.\r\nPress the" +
    " appropriate channel button to clear the counter.\r\n";
      // 
      // counterControl
      // 
      this.counterControl.Location = new System.Drawing.Point(10, 10);
      this.counterControl.Name = "counterControl";
      this.counterControl.NumLineControls = 7;
      this.counterControl.Size = new System.Drawing.Size(365, 300);
      this.counterControl.TabIndex = 0;
      // 
      // DiagCtrl_DI10
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tabControl1);
      this.Name = "DiagCtrl_DI10";
      this.Size = new System.Drawing.Size(394, 408);
      this.groupBox4.ResumeLayout(false);
      this.groupBox3.ResumeLayout(false);
      this.tabControl1.ResumeLayout(false);
      this.statusTab.ResumeLayout(false);
      this.counterTab.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    /// <summary>
    /// Tab selected at the last comm tick. It decides which block of points was requested.
    /// </summary>
    private int _tab;
    /// <summary>
    /// Last value shown for each of the seven counters, filled from points starting at AiIdx.
    /// </summary>
    private List<int> Counters;
    /// <summary>
    /// State for each input, -1 until its point is read.
    /// </summary>
    private List<int> DI_values1_8;
    private List<int> DI_values9_16;
  }
}
