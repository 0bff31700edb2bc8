#if !GATEWAY
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.G30SA.DiagControlsG30;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer.Help;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Properties;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Views;
using RtuAdmin.App.Views.Ports;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.G30SA
{
   public class G30SAModuleConfigDlg : ModuleConfigDlg
   {
      private readonly System.ComponentModel.IContainer components;

      public G30SAModuleConfigDlg(
         IOwningWindow parentView,
         bool CreateNew,
         Module mod,
         Rtu rtu,
         ToolboxProject TBProject,
         DataTable dtRTUModules,
         bool readOnly,
         PortConfigDialogFactory portConfigDialogFactory,
         ILegacyEntitiesInterop legacyInterop,
         ModuleCollection modules,
         ILogger logger,
         IAccessControl accessController)
         : base(parentView, CreateNew, mod, rtu, TBProject, dtRTUModules, readOnly, portConfigDialogFactory, legacyInterop, modules, logger, accessController){}

      public G30SAModuleConfigDlg()
      {
      }

      protected override Button OkButton => okButton;

      private bool HasIO()
      {
         //check to see if there are I/O cards in the rack
         foreach (System.Data.DataRow dr in _dtRtuModules.Rows)
         {
            var type = (RTUModuleType) dr["ComponentType"];
            if (G30ModuleInfo.IsIOCard(type))
            {
               return true;
            }
         }
         return false;
      }

      private bool HasPower()
      {
         //check to see if there is a power supply card in the rack      
         foreach (System.Data.DataRow dr in _dtRtuModules.Rows)
         {
            var type = (RTUModuleType) dr["ComponentType"];
            if (G30ModuleInfo.IsPowerCard(type))
            {
               return true;
            }
         }
         return false;
      }

      protected override void CustomInitialize()
      {
         Icon = Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
         tabControl1.Controls.Remove(PortsTab);
         _configCtrl = null;
         _configCtrl2 = null;
         _configCtrl3 = null;
         _configCtrl4 = null; 
         _configCtrl5 = null; 

         //set controls
         moduleSlotCombo.Visible = false;
         slotLabel.Visible = false;
         groupBox2.Location = new Point(groupBox2.Location.X, 90);

         //flag if rack currently has a power supply inserted or not
         bool powerCard = HasPower();

         //flag if rack currently has an IO card inserted or not
         bool ioCard = HasIO(); 

         //get the list of components
         var xList = Project.CompClass.GetDisplayableRows(RtuTypes.G30SA);

         //load up component list from database into combo box
         foreach (var xd in xList)
         {
            var modType = ComponentClass.ModuleType(xd);
            ComponentClass.RtuType(xd);
            var modTypeString = ComponentClass.LongName(xd);
            var modDesc = ComponentClass.Description(xd); 

            bool skipIt = false;
            //some modules may not be inserted again depending upon whether another is already there or not
            //supported modules are:  IO cards and power supply cards            
            if (!powerCard && G30ModuleInfo.IsPowerCard(modType))
            {
               //a power card is not already inserted so flag it             
               skipIt = true;
            }

            if (!ioCard && G30ModuleInfo.IsIOCard(modType))
            {
               //an IO card is not already inserted so flag it             
               skipIt = true;
            }

            //load it up
            if (skipIt || !_createNew)
            {
               var moduleData = new ModData(modType, modTypeString, modDesc);

               moduleTypeCombo.Items.Add(moduleData);
            }
         } // foreach (DataRow xd in xList)
         
         if (_createNew)
         {
            //---------------------------> Create mode <--------------------------------------------------
            //set window title
            Text = "New Card";
            if (moduleTypeCombo.Items.Count > 0)
            {
               //select first item since an item is needed
               moduleTypeCombo.SelectedIndex = 0;
               moduleTypeCombo.Select();
            }
            else
            {
               //no choices so disable control
               moduleTypeCombo.Enabled = false;
            }
         }
         else
         {
            //--------------------------------> Modify existing mode <--------------------------------
            Text = "Edit Card";
            //get currently selected module info from module config object                                
            var selectStmt = "ComponentID = " + Module.Id;
            var dr = _dtRtuModules.Select(selectStmt);

            //take 1 more here as we don't want to see/use the 0th entry
            int slot = Convert.ToInt32(dr[0]["SlotNumber"]) + 1;

            //load window data from current module
            string str = Project.CompClass.GetLongName(Module.Type);

            //set module and module type info
            moduleTypeCombo.SelectedIndex = moduleTypeCombo.FindStringExact(str);
            moduleTypeCombo.Enabled = false;

            //slot
            moduleSlotCombo.SelectedIndex = moduleSlotCombo.FindStringExact(slot.ToString());
            if (moduleSlotCombo.SelectedIndex < 0 && moduleSlotCombo.Items.Count > 0)
            {
               moduleSlotCombo.SelectedIndex = 0;
            }

            CustomizePortsTab(); 
            CustomizeConfTab();
         }

         //update module description
         if (moduleTypeCombo.SelectedIndex > -1)
         {
            moduleDescriptionLabel.Text = ((ModData) moduleTypeCombo.Items[moduleTypeCombo.SelectedIndex]).Desc;
         }
         else
         {
            moduleDescriptionLabel.Text = "";
         }

         moduleSettingsLabel.Text = "Card Settings";

         if (tabControl1.TabPages.Contains(ioScalingTab))
         {
            tabControl1.TabPages.Remove(ioScalingTab);
         }

         if (!_createNew && Module.ModPoints.RealAnalogOffsets.Count > 0)
         {
            ioScalingModuleControl.Setup(Module);
            tabControl1.TabPages.Add(ioScalingTab);
         }

         ReadOnlyMode = !_accessController.CurrentUser.HasPermission(PermissionID.ModifyConfiguration);
         if (ReadOnlyMode)
         {
            Text += " (Read Only)";
         }
      }

      protected override void CustomizeConfTab()
      {
         int processorId = _rtu.ProcessorId;

         switch (Module.Type)
         {
            case RTUModuleType.IOD_ACR:
            case RTUModuleType.IOD_ACR_THD:
            case RTUModuleType.IOD_DCU:
               var ctrl = new G30SA.DiagControlsG30.ConfigCtrl_ACR(GetModuleSettings(Module.Id), processorId);
               ctrl.Location = new System.Drawing.Point(0, 0);
               ctrl.Name = "configCtrl_PS1";
               ctrl.Size = new System.Drawing.Size(385, 380);
               ctrl.TabIndex = 0;
               var page = new TabPage();

               page.SuspendLayout();
               page.Controls.Add(ctrl);
               page.Location = new System.Drawing.Point(4, 22);
               page.Name = "ConfTab_PS";
               page.Size = new System.Drawing.Size(386, 382);
               page.TabIndex = 2;
               page.Text = "Configuration";
               page.UseVisualStyleBackColor = true;
               page.ResumeLayout();
               tabControl1.Controls.Add(page);
               _configCtrl = ctrl;
               break;

            case RTUModuleType.IOD_MX2:
            case RTUModuleType.IOD_MX3:
            case RTUModuleType.IOD_MX4:

               SettingsDictionary config = GetModuleSettings(Module.Id);

               _configCtrl5 = new ConfigCtrl_MX(config, Module.ModPoints.AiNum,
                                                processorId);
               MakeTab(_configCtrl5, "Configuration", 2);

               _configCtrl = new ConfigCtrl_MXDI(config, Module.ModPoints.DiNum,
                                                 processorId);
               MakeTab(_configCtrl, "Digital In", 3);
               _configCtrl2 = new ConfigCtrl_MXDO(config, Module.ModPoints.DoNum,
                                                  processorId);
               MakeTab(_configCtrl2, "Digital Out", 4);
               if (Module.ModPoints.AiNum > 0)
               {
                  _configCtrl3 = new ConfigCtrl_MXAI(config, Module.ModPoints.AiNum,
                                                     processorId);
                  MakeTab(_configCtrl3, "Analog In", 5);
               }
               if (Module.ModPoints.AoNum > 0)
               {
                  _configCtrl4 = new ConfigCtrl_MXAO(config, Module.ModPoints.AoNum,
                                                     processorId);
                  MakeTab(_configCtrl4, "Analog Out", 5);
               }
               break;
            default:
               _configCtrl = null;
               break;
         }
      }

      protected override void OpenHelp()
      {
         var datasheetHelp = new ContextHelp(new UserGuide(this, @"User Guide.chm"));
         var helpPage = "";

         if (Module == null)
         {
            datasheetHelp.Show(HelpTopics.RtuPropertiesSettingsTab);
            return;
         }
         RTUModuleType type = Module.Type;

         switch (type)
         {
            case RTUModuleType.IOD_MBJ_MPU:
            case RTUModuleType.IOD_MPU:
               break;

            case RTUModuleType.IOD_MX2:
               helpPage = "IOD-MX2 Properties";
               break;

            case RTUModuleType.IOD_MX3:
               helpPage = "IOD-MX3 Properties";
               break;

            case RTUModuleType.IOD_MX4:
               helpPage = "IOD-MX4 Properties";
               break;

            case RTUModuleType.IOD_ACR:
            case RTUModuleType.IOD_ACR_THD:
            case RTUModuleType.IOD_DCU:
               helpPage = "PSO-ACR/DCU Properties";
               break;
            default:
               datasheetHelp.Show(HelpTopics.RtuPropertiesSettingsTab);
               return;
         }

         if (!string.IsNullOrWhiteSpace(helpPage))
         {
            ToolboxApplication.RootForm.OpenHelp(helpPage);
         }
      }

      protected override bool RefreshModuleData()
      {
         if (moduleTypeCombo.Items.Count == 0)
         {
            return false;
         }
         ModData comp =
            (ModData) moduleTypeCombo.Items[moduleTypeCombo.SelectedIndex];

         //update module data
         RTUModuleType modType = comp.Type;
         DataRow compRow = Project.CompClass.GetCompRow(modType);
         if (compRow == null)
         {
            return false;
         }
         string modName = comp.Name;
         ModuleName = modName;

         //update module info
         if (compRow == null)
         {
            return false;
         }

         ModuleType = ComponentClass.ModuleType(compRow);
         ModuleDescription = ComponentClass.Description(compRow);

         //update module data
         if (G30ModuleInfo.IsPowerCard(ModuleType))
         {
            //power card
            //must always go into module number 2
            ModuleNumber = 2;
         }
         else if (G30ModuleInfo.IsIOCard(ModuleType))
         {
            //IO card
            //must always go into module number 1
            ModuleNumber = 1;
         }

         DataRow slotRow = Project.GetRowForSlot(_rtu.Id, 0);
         if (slotRow == null)
         {
            return false;
         }
         ModuleSlotID = (int) slotRow["SlotID"];

         //update config data
         if (!_createNew)
         {
            RefreshModuleSettingsData();
            RefreshModuleLabelData();
         }
         return true;
      }

      protected override void RefreshModuleSettingsData()
      {
         //get module we are dealing with
         RTUModuleType modType = Module.Type;

         switch (modType)
         {
            case RTUModuleType.IOD_MX2:
            case RTUModuleType.IOD_MX3:
            case RTUModuleType.IOD_MX4:
               ((ConfigCtrl_MX)_configCtrl5).WriteSettings();
               if (_configCtrl4 != null)
               {
                  ((ConfigCtrl_MXAO)_configCtrl4).WriteSettings();
               }
               if (_configCtrl3 != null)
               {
                  ((ConfigCtrl_MXAI)_configCtrl3).WriteSettings();
               }
               if (_configCtrl != null)
               {
                  ((ConfigCtrl_MXDI)_configCtrl).WriteSettings();
               }
               ModuleSettings = ((ConfigCtrl_MXDO)_configCtrl2).GetModuleSettings();
               Module.UpdateDeviceSettings(ModuleSettings, _rtu.ProcessorId);
               ((MXModuleIsaGraf)Module.IsaGraf).SetIOVariableTypes(_rtu.ProcessorId);
               break;

            case RTUModuleType.IOD_ACR:
            case RTUModuleType.IOD_ACR_THD:
            case RTUModuleType.IOD_DCU:
               ModuleSettings = ((ConfigCtrl_ACR) _configCtrl).GetModuleSettings();
               break;
            default:
               ModuleSettings = null;
               return;
         }
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      private void InitializeComponent()
      {
         var resources = new System.ComponentModel.ComponentResourceManager(typeof(G30SAModuleConfigDlg));
         tabControl1.SuspendLayout();
         GeneralTab.SuspendLayout();
         PortsTab.SuspendLayout();
         groupBox1.SuspendLayout();
         groupBox2.SuspendLayout();
         this.SuspendLayout();
         // 
         // moduleSettingsLabel
         // 
         moduleSettingsLabel.Size = new System.Drawing.Size(70, 13);
         moduleSettingsLabel.Text = "Card Settings";
         // 
         // moduleSlotCombo
         // 
         moduleSlotCombo.Visible = false;
         // 
         // ConnImgList
         // 
         ConnImgList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("ConnImgList.ImageStream");
         ConnImgList.Images.SetKeyName(0, "project.ico");
         ConnImgList.Images.SetKeyName(1, "project.ico");
         ConnImgList.Images.SetKeyName(2, "project.ico");
         ConnImgList.Images.SetKeyName(3, "project.ico");
         ConnImgList.Images.SetKeyName(4, "project.ico");
         ConnImgList.Images.SetKeyName(5, "project.ico");
         ConnImgList.Images.SetKeyName(6, "project.ico");
         ConnImgList.Images.SetKeyName(7, "project.ico");
         ConnImgList.Images.SetKeyName(8, "project.ico");
         ConnImgList.Images.SetKeyName(9, "project.ico");
         ConnImgList.Images.SetKeyName(10, "project.ico");
         // 
         // G30SAModuleConfigDlg
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         ClientSize = new System.Drawing.Size(414, 458);
         this.Name = "G30SAModuleConfigDlg";
         Text = "Card Properties";
         tabControl1.ResumeLayout(false);
         GeneralTab.ResumeLayout(false);
         GeneralTab.PerformLayout();
         PortsTab.ResumeLayout(false);
         PortsTab.PerformLayout();
         groupBox1.ResumeLayout(false);
         groupBox1.PerformLayout();
         groupBox2.ResumeLayout(false);
         groupBox2.PerformLayout();
         this.ResumeLayout(false);
      }
   }
}
#endif
