using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Views;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.KFPackets;
namespace RtuAdmin.App.G30SA.DiagControlsG30
{
  public class DiagCtrl_MX4 : DiagCtrl_MX
  {
    #region variables

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TabControl tabControl1;
    private System.Windows.Forms.TabPage tabPage1;
    private System.Windows.Forms.TabPage tabPage2;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.GroupBox groupBox3;
    private System.Windows.Forms.GroupBox groupBox4;
    private System.Windows.Forms.Label label2;
    private ParamList parListDI1_8;
    private ParamList parListDI9_16;
    private ParamList parListDO1_8;
    private ParamList parListDO9_16;

    private List<int> DI_values1_8;
    private List<int> DI_values9_16;
    private List<int> DO_values1_8;
    private List<int> DO_values9_16;
    private List<int> DI_types1_8;
    private List<int> DI_types9_16;

    private Timer commTimer;
    private Timer screenTimer;

    #endregion

    #region ini

    /// <summary>
    /// Class constructor
    /// </summary>
    public DiagCtrl_MX4(KfInitialiser kfInit,
                        int slotNumber,
                        ModulePoints modPointTypes,
                        MXConfigData confData,
                        Module mod)
                        :base(kfInit, slotNumber, modPointTypes, confData, mod)
    {
      InitializeComponent();
      CustomInitialize();
    }

    /// <summary>
    /// Perform custom initialisation
    /// </summary>
    private void CustomInitialize()
    {
        int cntr;

        //Copy the diagnostics outputs to a local array
        doConf = new DOOutputType[16];
        for (cntr = 0; cntr < doConf.Length; cntr++)
        {
            try
            {
                //Read the configured outputs
                String confDigOutput = "N";
                if (_confData != null)
                {
                    confDigOutput = _confData.doOutputMode.Substring(cntr, 1);
                }

                if (confDigOutput.Equals("F"))
                {
                    doConf[cntr] = DOOutputType.Frequency;
                }
                else if (confDigOutput.Equals("P"))
                {
                    doConf[cntr] = DOOutputType.Pulse;
                }
                else
                {
                    doConf[cntr] = DOOutputType.Normal;
                }
            }
            catch
            {
                doConf[cntr] = DOOutputType.Normal;
            }
        }

        //Initialise data arrays
        DI_values1_8 = new List<Int32>();
        DI_values9_16 = new List<Int32>();
        DO_values1_8 = new List<Int32>();
        DO_values9_16 = new List<Int32>();
        DI_types1_8 = new List<Int32>();
        DI_types9_16 = new List<Int32>();
        for (int cntr2 = 0; cntr2 < 8; cntr2++)
        {
            DI_values1_8.Add(-1);
            DI_values9_16.Add(-1);
            DO_values1_8.Add(-1);
            DO_values9_16.Add(-1);
            DI_types1_8.Add(-1);
            DI_types9_16.Add(-1);
        }

        //Digital inputs
        List<ListParData> dataList;
        dataList = MakeParData_DI(0, 8, DI_values1_8);
        parListDI1_8.SetParConfig(dataList);

        dataList = MakeParData_DI(8, 8, DI_values9_16);
        parListDI9_16.SetParConfig(dataList);

        //Digital outputs
        List<ListParData> dataListDigOut1_8 = new List<ListParData>();
        List<ListParData> dataListDigOut9_16 = new List<ListParData>();

        //Frequency list
        List<string> freqList = new List<string>();
        freqList.Add("1");
        freqList.Add("2");

        for (int cntr2 = 0; cntr2 < 8; cntr2++)
        {
            string IoPointLabel = GetIoPointLabel(cntr2);

            switch (doConf[cntr2])
            {
                case (DOOutputType.Normal):
                    dataListDigOut1_8.Add(new ListParData(cntr2, ListParType.ButtonImageText, IoPointLabel, DO_values1_8[cntr2], _onOffDict));
                    break;
                case (DOOutputType.Frequency):
                    if (cntr2 < 4)
                        dataListDigOut1_8.Add(new ListParData(cntr2, ListParType.ButtonText, IoPointLabel, DO_values1_8[cntr2], _onOffDict, 0, 10000));
                    else
                        dataListDigOut1_8.Add(new ListParData(cntr2, ListParType.ButtonDropdown, IoPointLabel, DO_values1_8[cntr2], _onOffDict, 0, 500, ParamList.GetFreqList()));
                    break;
                case (DOOutputType.Pulse):
                    dataListDigOut1_8.Add(new ListParData(cntr2, ListParType.ButtonText, IoPointLabel, DO_values1_8[cntr2], _onOffDict, 1, 16000));
                    break;
            }

            IoPointLabel = GetIoPointLabel(cntr2);

            switch (doConf[(cntr2 + 8)])
            {
                case (DOOutputType.Normal):
                    dataListDigOut9_16.Add(new ListParData((cntr2 + 8), ListParType.ButtonImageText, ("Channel " + ((cntr2 + 1) + 8)), DO_values1_8[cntr2], _onOffDict));
                    break;
                case (DOOutputType.Frequency):
                    dataListDigOut9_16.Add(new ListParData((cntr2 + 8), ListParType.ButtonDropdown, ("Channel " + ((cntr2 + 1) + 8)), DO_values1_8[cntr2], _onOffDict, 0, 500, ParamList.GetFreqList()));
                    break;
                case (DOOutputType.Pulse):
                    dataListDigOut9_16.Add(new ListParData((cntr2 + 8), ListParType.ButtonText, ("Channel " + ((cntr2 + 1) + 8)), DO_values1_8[cntr2], _onOffDict, 1, 16000));
                    break;
            }
        }

        //Configure digital outputs
        parListDO1_8.SetParConfig(dataListDigOut1_8);
        parListDO1_8.ListParValueChanged += new EventHandler<ListParEventArgs>(parListDO1_8_ListParValueChanged);
        parListDO1_8.ListParIntValueChanged += new EventHandler<ListParEventArgs>(parListDO1_8_ListParIntValueChanged);

        parListDO9_16.SetParConfig(dataListDigOut9_16);
        parListDO9_16.ListParValueChanged += new EventHandler<ListParEventArgs>(parListDO9_16_ListParValueChanged);
        parListDO9_16.ListParIntValueChanged += new EventHandler<ListParEventArgs>(parListDO9_16_ListParIntValueChanged);

        //Initialise IO data arrays
        _ioPoints = new List<IOPoint>(32);
        _ioPointsTemp = new List<IOValueTemp>(32);
        for (cntr = 0; cntr < 32; cntr++)
        {
            _ioPoints.Add(null);
            _ioPointsTemp.Add(null);
        }

        if (_KFInit.KFInitialized)
        {
            _KFInit.KFProt.KFReqIOValuesResponse += new EventHandler<KFReqIOValuesEventArgs>(SendIOValuesProc);
            commTimer.Start();
            screenTimer.Start();
        }
    }
    #endregion

    #region events

    private void commTimer_Tick(object sender, EventArgs e)
    {
      //Stop timer
      commTimer.Stop();

      if (_KFInit.KFInitialized)
      {
        //Is the driver free?
        if (!_waitingForMessage)
        {
          //Request regular IO values
          bool reqPending = false;
          lock (this)
          {
            //Check if any outputs are waiting to have a new value sent
            for (int cntr = 0; cntr < _modPointTypes.DoNum; cntr++)
            {
              if (_ioPointsTemp[_modPointTypes.DoIdx + cntr] != null)
              {
                if (_ioPointsTemp[_modPointTypes.DoIdx + cntr].ValueChanged)
                {
                  IOPoint newIoPoint = new IOPoint();
                  newIoPoint.Value = _ioPointsTemp[_modPointTypes.DoIdx + cntr].Value;
                  newIoPoint.sec = 0;
                  newIoPoint.msec = 0;
                  newIoPoint.flags = 0;

                  switch (doConf[cntr])
                  {
                    case DOOutputType.Normal:
                      newIoPoint.type = 19;
                      break;

                    case DOOutputType.Pulse:
                      newIoPoint.type = 24;
                      break;

                    case DOOutputType.Frequency:
                      newIoPoint.type = 38;
                      break;
                  }

                  List<IOPoint> newIoPointsList = new List<IOPoint>();
                  newIoPointsList.Add(newIoPoint);

                  //If send new values fails then give up and wait to send on next round
                  if (!_KFInit.KFProt.SendIOValues(
                                        _slotNumber / 16,  //node
                                        _slotNumber % 16,  //slot
                                        _modPointTypes.CardStartIndex + _modPointTypes.DoIdx + cntr,  //index
                                        1,   //no. points to send
                                        newIoPointsList))
                  {
                    break;
                  }
                  else
                  {
                    _ioPointsTemp[_modPointTypes.DoIdx + cntr].ValueChanged = false;
                    reqPending = true;
                    break;
                  }
                }
              }
            }
          }

          //Otherwise request input and output values
          if (!reqPending)
          {
            if (_reqFirst16)
            {
                _waitingForMessage = _KFInit.KFProt.RegIOValues(_slotNumber / 16, _slotNumber % 16, _modPointTypes.CardStartIndex, _modPointTypes.DiNum);
            }
            else
            {
                _waitingForMessage = _KFInit.KFProt.RegIOValues(_slotNumber / 16, _slotNumber % 16, (_modPointTypes.CardStartIndex + 16), _modPointTypes.DoNum);
            }
            _reqFirst16 = !_reqFirst16;
          }
        }
      }

      //Start timer
      commTimer.Start();
    }

    private void parListDO1_8_ListParIntValueChanged(object sender, ListParEventArgs e)
    {
      lock (this)
      {
        _ioPointsTemp[_modPointTypes.DoIdx + e.ParNumber] = new IOValueTemp(e.ParValue, true);
      }
    }

    private void parListDO1_8_ListParValueChanged(object sender, ListParEventArgs e)
    {
      Int32 parNumber = e.ParNumber;

      lock (this)
      {
        if (_ioPointsTemp[_modPointTypes.DoIdx + parNumber] != null)
        {
          _ioPointsTemp[_modPointTypes.DoIdx + parNumber].Value = !Convert.ToBoolean(_ioPointsTemp[_modPointTypes.DoIdx + parNumber].Value);
          _ioPointsTemp[_modPointTypes.DoIdx + parNumber].ValueChanged = true;
        }
      }
    }

    private void parListDO9_16_ListParIntValueChanged(object sender, ListParEventArgs e)
    {
      lock (this)
      {
        _ioPointsTemp[_modPointTypes.DoIdx + e.ParNumber] = new IOValueTemp(e.ParValue, true);
      }
    }

    private void parListDO9_16_ListParValueChanged(object sender, ListParEventArgs e)
    {
      Int32 parNumber = e.ParNumber;

      lock (this)
      {
        if (_ioPointsTemp[_modPointTypes.DoIdx + parNumber] != null)
        {
          _ioPointsTemp[_modPointTypes.DoIdx + parNumber].Value = !Convert.ToBoolean(_ioPointsTemp[_modPointTypes.DoIdx + parNumber].Value);
          _ioPointsTemp[_modPointTypes.DoIdx + parNumber].ValueChanged = true;
        }
      }
    }

    private void screenTimer_Tick(object sender, EventArgs e)
    {
      //Stop timer
      screenTimer.Stop();

      //Update IO lists
      Int32 cntrValue;
      lock (this)
      {
        int cntr;

        //First 8 inputs
        for (cntr = 0; cntr < DI_values1_8.Count; cntr++)
        {
          if (_ioPoints[_modPointTypes.DiIdx + cntr] != null)
          {
            if (_ioPoints[_modPointTypes.DiIdx + cntr].GetInt32Value(out cntrValue))
            {
              DI_values1_8[cntr] = cntrValue;
              DI_types1_8[cntr] = _ioPoints[_modPointTypes.DiIdx + cntr].type & 0x0F;
            }
          }
        }

        //Second 8 inputs
        for (cntr = 0; cntr < DI_values9_16.Count; cntr++)
        {
          if (_ioPoints[_modPointTypes.DiIdx + cntr + 8] != null)
          {
            if (_ioPoints[_modPointTypes.DiIdx + cntr + 8].GetInt32Value(out cntrValue))
            {
              DI_values9_16[cntr] = cntrValue;
              DI_types9_16[cntr] = _ioPoints[_modPointTypes.DiIdx + cntr + 8].type & 0x0F;
            }
          }
        }

        //First 8 outputs
        for (cntr = 0; cntr < DO_values1_8.Count; cntr++)
        {
          if (_ioPoints[_modPointTypes.DoIdx + cntr] != null)
          {
            if (_ioPoints[_modPointTypes.DoIdx + cntr].GetInt32Value(out cntrValue))
            {
              DO_values1_8[cntr] = cntrValue;
            }
          }
        }

        //Second 8 outputs
        for (cntr = 0; cntr < DO_values9_16.Count; cntr++)
        {
          if (_ioPoints[_modPointTypes.DoIdx + cntr + 8] != null)
          {
            if (_ioPoints[_modPointTypes.DoIdx + cntr + 8].GetInt32Value(out cntrValue))
            {
              DO_values9_16[cntr] = cntrValue;
            }
          }
        }
      }

      //Update param lists
      parListDI1_8.SetParValuesTypes(DI_values1_8, DI_types1_8);
      parListDI9_16.SetParValuesTypes(DI_values9_16, DI_types9_16);
      parListDO1_8.SetParValues(DO_values1_8);
      parListDO9_16.SetParValues(DO_values9_16);

      //Start timer
      screenTimer.Start();
    }
    #endregion

    #region form utilities

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        screenTimer.Stop();
        commTimer.Stop();
        parListDO1_8.ListParValueChanged -= new EventHandler<ListParEventArgs>(parListDO1_8_ListParValueChanged);
        parListDO9_16.ListParValueChanged -= new EventHandler<ListParEventArgs>(parListDO9_16_ListParValueChanged);
        parListDO1_8.ListParIntValueChanged -= new EventHandler<ListParEventArgs>(parListDO1_8_ListParIntValueChanged);
        parListDO9_16.ListParIntValueChanged -= new EventHandler<ListParEventArgs>(parListDO9_16_ListParIntValueChanged);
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

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify the contents of this method with the code editor.
    /// </summary>
    protected void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.commTimer = new System.Windows.Forms.Timer(this.components);
      this.screenTimer = new System.Windows.Forms.Timer(this.components);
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
      this.parListDO9_16 = new ParamList();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.label2 = new System.Windows.Forms.Label();
      this.tabControl1.SuspendLayout();
      this.tabPage1.SuspendLayout();
      this.groupBox4.SuspendLayout();
      this.groupBox3.SuspendLayout();
      this.tabPage2.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.SuspendLayout();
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
      this.tabControl1.Controls.Add(this.tabPage2);
      this.tabControl1.Location = new System.Drawing.Point(0, 0);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.Size = new System.Drawing.Size(394, 408);
      this.tabControl1.TabIndex = 8;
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
      this.tabPage1.Text = "Inputs";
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
      this.parListDI9_16.Location = new System.Drawing.Point(211, 20);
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
      this.tabPage2.Text = "Outputs";
      this.tabPage2.UseVisualStyleBackColor = true;
      //
      // groupBox1
      //
      this.groupBox1.Controls.Add(this.parListDO1_8);
      this.groupBox1.Controls.Add(this.parListDO9_16);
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
      this.parListDO1_8.TabIndex = 9;
      //
      // parListDO9_16
      //
      this.parListDO9_16.Location = new System.Drawing.Point(211, 19);
      this.parListDO9_16.Name = "parListDO9_16";
      this.parListDO9_16.Size = new System.Drawing.Size(150, 240);
      this.parListDO9_16.TabIndex = 10;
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
      // DiagCtrl_MX4
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tabControl1);
      this.Name = "DiagCtrl_MX4";
      this.Size = new System.Drawing.Size(394, 408);
      this.tabControl1.ResumeLayout(false);
      this.tabPage1.ResumeLayout(false);
      this.groupBox4.ResumeLayout(false);
      this.groupBox3.ResumeLayout(false);
      this.tabPage2.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.groupBox2.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    #endregion
    #endregion
  }
}
