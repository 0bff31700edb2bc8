/*
 * Lets the user pick a default data type and DNP symbol parameters for one variable type, and
 * stores them as a project-wide default. Setup fills the data-type combo from the given type codes
 * and selects the current one. It then loads any saved parameter string and pushes it into the
 * controls. SaveParams reads the controls back and writes the string under the same key. The
 * combo's item order matches _refDefTypes, so RefDefType can convert between a combo index and a
 * type code.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Isagraf
{
  public class DefaultDnpItemControl : DictionaryDnpItemControl
  {

    /// <summary>
    /// Type codes shown in dataTypeCombo, in the same order as its items; null leaves the data-type
    /// panel hidden.
    /// </summary>
    int[] _refDefTypes;

    public override int RefDefType
    {
      get
      {
        // Returns 0 when there is no list or no valid selection, for example when SelectedIndex is
        // -1.
        int refDefType = 0;
        if (dataTypeCombo.Items.Count > 0 && _refDefTypes != null) {
          int index = dataTypeCombo.SelectedIndex;
          if (index >=0 && index < _refDefTypes.Length) {
            refDefType = _refDefTypes[index];
          }
        }
        return refDefType;
      }
      set
      {
        if (_refDefTypes != null) {
          // Falls back to the first entry when value is not in the list or its index has no combo
          // item.
          int selection = 0;

          for (int i = 0; i < _refDefTypes.Length; i++) {
            int refDef = _refDefTypes[i];
            if (refDef == value) {
              if (dataTypeCombo.Items.Count > i) {
                selection = i;
                break;
              }
            }
          }

          dataTypeCombo.SelectedIndex = selection;
        }
      }
    }


    public override void SaveParams()
    {

      DnpSymbolParams param = UpdateParamsFromControls();

      // This is the same key that Setup reads, so each VarType keeps its own default in row 0 of
      // the project parameter table.
      string nameString = "defaultdnp_" + VarType;
      string paramString = param.ParamString;

      DBParams.Set(this.Rtu.Project.Database.TblProjectParam, nameString, 0, paramString);
    }

    public void Setup(Rtu rtu, IIsaGrafDataSet isaDataSet, string varType, string description, int[] refDefTypes, int currentRefDef)
    {
      this.Rtu = rtu;
      VarType = varType;
      _refDefTypes = refDefTypes;
      IsaDataSet = isaDataSet;

      // The combo must be filled before RefDefType is set, because the setter selects by item
      // index.
      ShowDataType();
      RefDefType = currentRefDef;

      topLabel.Text = description;

      Setup();

      string nameString = "defaultdnp_" + VarType;
      string paramString = DBParams.Get(this.Rtu.Project.Database.TblProjectParam, nameString, 0);
      // Built with the chosen type. A saved string then replaces its settings, and
      // UpdateControlsFromParams reselects the type from it, so a stored type wins over
      // currentRefDef.
      DnpSymbolParams param = new DnpSymbolParams(this.Rtu, IsaDataSet, VarType, RefDefType, Logger, this);
      if (paramString != null) {
        param.ParamString = paramString;
      }

      UpdateControlsFromParams(param);
    }

    private void ShowDataType()
    {
      if (_refDefTypes != null) {
        // Moves the main panel down 46 pixels to make room for the data-type panel.
        bigPanel.Location = new Point(bigPanel.Location.X, bigPanel.Location.Y + 46);
        dataTypePanel.Visible = true;
        dataTypePanel.Location = new System.Drawing.Point(20, 40);
        // Kept unsorted so item i stays matched to _refDefTypes[i].
        dataTypeCombo.Sorted = false;
        foreach (int refDef in _refDefTypes) {
          string variablename = IsaDataSet.GetRefDefName(refDef, 1, 0);
          dataTypeCombo.Items.Add(variablename);
        }
        // With fewer than two entries there is nothing to choose, so the panel is disabled.
        if (dataTypeCombo.Items.Count < 2) {
          dataTypePanel.Enabled = false;
        }
        ioMapPanel.Visible = false;
        if (ioMapCombo.Items.Count > 0) {
          ioMapCombo.SelectedIndex = 0;
        }
      }
    }

    protected override void UpdateControlsFromParams(DnpSymbolParams param)
    {
      base.UpdateControlsFromParams(param);
      this.RefDefType = param.RefDefType;
    }
  }
}
