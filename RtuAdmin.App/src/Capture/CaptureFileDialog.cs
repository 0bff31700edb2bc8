/*
 * Binds a tabbed capture-settings dialog to a CaptureFileRules instance held in _rules, which the
 * Rules setter, the Rules getter and every change handler share. The Rules setter loads the rules
 * into the controls. Setting a control that way can raise its change handler, which writes the
 * same value back into _rules and, through ApplyViewSettings, asks the optional CaptureTable to
 * redraw as a live preview. The Rules getter reads every control back into _rules, so the values
 * returned and stored follow the controls, not only what the handlers wrote. The OK handler runs
 * that getter, stores the rules, and closes the dialog only for users who may modify settings.
 */
using System;
using System.Windows.Forms;
using RtuAdmin.App.Common.Controls;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Views;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Capture
{
      public partial class CaptureFileDialog : BasePropertyDialog
      {
            private readonly IAccessControl _accessController;
            private readonly ILogger _logger;
            /// <summary>
            /// May be null, in which case ApplyViewSettings does nothing and the dialog only edits
            /// the rules.
            /// </summary>
            private readonly CaptureTable captureTable;
            /// <summary>
            /// The single rules instance edited by the handlers and returned by the getter;
            /// replaced each time the Rules setter runs.
            /// </summary>
            private CaptureFileRules _rules;

            public CaptureFileDialog(CaptureFileRules rules, CaptureTable captureTable, ILogger logger, IAccessControl accessController) : base(accessController)
            {
                  InitializeComponent();
                  // Runs before captureTable is assigned, so any change handlers raised while the
                  // setter fills the controls find captureTable null and skip the preview.
                  Rules = rules;
                  this.captureTable = captureTable;
                  _accessController = accessController;
                  _logger = logger.GetChild("CaptureFileDialog");

                  // Applies all loaded settings to the table in one pass, with widths
                  // recalculated, now that captureTable is set.
                  ApplyViewSettings(true);

                  // Without the ModifySettings permission the dialog still opens, but the title is
                  // marked and the OK handler will not set an OK result.
                  ReadOnlyMode = !_accessController.CurrentUser.HasPermission(PermissionID.ModifySettings);
                  if (ReadOnlyMode)
                  {
                        Text += " (Read Only)";
                  }
            }

            public CaptureFileRules Rules
            {
                  // Reads every control back into _rules and returns that same instance, so even a
                  // plain read overwrites anything a handler wrote that differs from the controls.
                  get
                  {
                        _rules.BaseFilePath = directoryFinder.FullPath;
                        _rules.EnableCapture = enableCheck.Checked;

                        _rules.KeepAllFiles = allRadio.Checked;
                        _rules.FilesToKeep = (int) latestNumeric.Value;

                        _rules.MinutesPerFile = (int) minutesNumeric.Value;
                        _rules.HoursPerFile = (int) hoursNumeric.Value;

                        // The three radios share timespanGroup, so at most one is checked; if none
                        // is, TimeMode keeps its earlier value.
                        if (infiniteRadio.Checked)
                        {
                              _rules.TimeMode = CaptureFileRules.TimeModeEnum.INFINITE;
                        }

                        if (minutesRadio.Checked)
                        {
                              _rules.TimeMode = CaptureFileRules.TimeModeEnum.MINUTES;
                        }

                        if (hoursRadio.Checked)
                        {
                              _rules.TimeMode = CaptureFileRules.TimeModeEnum.HOURS;
                        }

                        // Each column checkbox owns one bit, matching the masks in the setter and
                        // the column handlers. Example: only Line No, Time and Message checked
                        // gives 0x01 | 0x04 | 0x100 = 0x105.
                        _rules.Columns =
                            (cbLineNo.Checked ? 0x01 : 0) |
                            (cbDate.Checked ? 0x02 : 0) |
                            (cbTime.Checked ? 0x04 : 0) |
                            (cbSource.Checked ? 0x08 : 0) |
                            (cbTarget.Checked ? 0x10 : 0) |
                            (cbDirection.Checked ? 0x20 : 0) |
                            (cbProtocol.Checked ? 0x40 : 0) |
                            (cbRemarks.Checked ? 0x80 : 0) |
                            (cbMessage.Checked ? 0x100 : 0) |
                            (cbOffset.Checked ? 0x200 : 0) |
                            (cbHexadecimal.Checked ? 0x400 : 0) |
                            (cbAlphanumeric.Checked ? 0x800 : 0);

                        // Bits 0x01 to 0x10 stand for splits after 1, 2, 4, 8 and 16 bytes;
                        // checkboxes disabled by the bytes-per-line choice still contribute their
                        // bit if checked.
                        _rules.HexSpacing =
                            (cbHexSpacing1Byte.Checked ? 0x001 : 0) |
                            (cbHexSpacing2Bytes.Checked ? 0x002 : 0) |
                            (cbHexSpacing4Bytes.Checked ? 0x004 : 0) |
                            (cbHexSpacing8Bytes.Checked ? 0x008 : 0) |
                            (cbHexSpacing16Bytes.Checked ? 0x010 : 0);

                        _rules.AlphaSpacing =
                            (cbAlphaSpacing1Byte.Checked ? 0x001 : 0) |
                            (cbAlphaSpacing2Bytes.Checked ? 0x002 : 0) |
                            (cbAlphaSpacing4Bytes.Checked ? 0x004 : 0) |
                            (cbAlphaSpacing8Bytes.Checked ? 0x008 : 0) |
                            (cbAlphaSpacing16Bytes.Checked ? 0x010 : 0);

                        // Tested in order, so if no delimiter radio is checked the result falls
                        // through to TabAndNewLine.
                        _rules.MessageFormatMode = rbComma.Checked
                            ? CaptureFileRules.FormatMode.Comma
                            : rbTab.Checked
                                ? CaptureFileRules.FormatMode.Tab
                                : rbNewLine.Checked
                                    ? CaptureFileRules.FormatMode.NewLine
                                    : rbCommaAndNewLine.Checked
                                        ? CaptureFileRules.FormatMode.CommaAndNewLine
                                        : CaptureFileRules.FormatMode.TabAndNewLine;

                        // Anything other than the Decimal radio being checked yields Hexadecimal.
                        _rules.OffsetFormat = rbOffsetDecimal.Checked
                            ? CaptureFileRules.NumberFormat.Decimal
                            : CaptureFileRules.NumberFormat.Hexadecimal;

                        // int.TryParse writes 0 into BytesPerLine when the combo text is not a
                        // number, for example when nothing is selected.
                        int.TryParse(comboBytesPerLine.Text, out _rules.BytesPerLine);
                        _rules.UseHexSpacing = cbUseHexSpacing.Checked;
                        _rules.LowercaseHex = cbLowercaseHex.Checked;
                        _rules.ShowAllRawDataLines = cbShowAllLines.Checked;

                        // The custom control's Value is cast to int, which drops any fraction; the
                        // designer limits both paddings to 0..10.
                        _rules.PaddingLeftRight = (int) PaddingLeftRight.Value;
                        _rules.PaddingTopBottom = (int) PaddingTopBottom.Value;

                        return _rules;
                  }

                  // Wraps the incoming rules in a new CaptureFileRules first, so handlers raised
                  // by the control updates below write into the new instance rather than the
                  // previous one.
                  set
                  {
                        _rules = new CaptureFileRules(value, _logger);
                        directoryFinder.FullPath = _rules.BaseFilePath;
                        enableCheck.Checked = _rules.EnableCapture;

                        // Exactly one of the two keep radios is set from the single flag.
                        allRadio.Checked = _rules.KeepAllFiles;
                        latestRadio.Checked = !_rules.KeepAllFiles;
                        UiUtils.SetValue(latestNumeric, _rules.FilesToKeep);

                        // An enum value with no case leaves the time radios as they were.
                        switch (_rules.TimeMode)
                        {
                              case CaptureFileRules.TimeModeEnum.INFINITE:
                                    infiniteRadio.Checked = true;
                                    break;
                              case CaptureFileRules.TimeModeEnum.MINUTES:
                                    minutesRadio.Checked = true;
                                    break;
                              case CaptureFileRules.TimeModeEnum.HOURS:
                                    hoursRadio.Checked = true;
                                    break;
                        }

                        // These two read the incoming value, not _rules, unlike the neighbouring
                        // lines.
                        UiUtils.SetValue(minutesNumeric, value.MinutesPerFile);
                        UiUtils.SetValue(hoursNumeric, value.HoursPerFile);

                        // Decodes the column mask with the same bits the getter encodes; for
                        // example 0x105 checks Line No, Time and Message and clears the rest.
                        cbLineNo.Checked = (_rules.Columns & 0x01) != 0;
                        cbDate.Checked = (_rules.Columns & 0x02) != 0;
                        cbTime.Checked = (_rules.Columns & 0x04) != 0;
                        cbSource.Checked = (_rules.Columns & 0x08) != 0;
                        cbTarget.Checked = (_rules.Columns & 0x10) != 0;
                        cbDirection.Checked = (_rules.Columns & 0x20) != 0;
                        cbProtocol.Checked = (_rules.Columns & 0x40) != 0;
                        cbRemarks.Checked = (_rules.Columns & 0x80) != 0;
                        cbMessage.Checked = (_rules.Columns & 0x100) != 0;
                        cbOffset.Checked = (_rules.Columns & 0x200) != 0;
                        cbHexadecimal.Checked = (_rules.Columns & 0x400) != 0;
                        cbAlphanumeric.Checked = (_rules.Columns & 0x800) != 0;

                        cbHexSpacing1Byte.Checked = (_rules.HexSpacing & 0x001) != 0;
                        cbHexSpacing2Bytes.Checked = (_rules.HexSpacing & 0x002) != 0;
                        cbHexSpacing4Bytes.Checked = (_rules.HexSpacing & 0x004) != 0;
                        cbHexSpacing8Bytes.Checked = (_rules.HexSpacing & 0x008) != 0;
                        cbHexSpacing16Bytes.Checked = (_rules.HexSpacing & 0x010) != 0;

                        cbAlphaSpacing1Byte.Checked = (_rules.AlphaSpacing & 0x001) != 0;
                        cbAlphaSpacing2Bytes.Checked = (_rules.AlphaSpacing & 0x002) != 0;
                        cbAlphaSpacing4Bytes.Checked = (_rules.AlphaSpacing & 0x004) != 0;
                        cbAlphaSpacing8Bytes.Checked = (_rules.AlphaSpacing & 0x008) != 0;
                        cbAlphaSpacing16Bytes.Checked = (_rules.AlphaSpacing & 0x010) != 0;

                        // Checking one radio unchecks the others in groupDelimiters, so the
                        // handlers of both may run; the getter later re-reads the radios, so the
                        // stored mode follows whichever is checked.
                        switch (_rules.MessageFormatMode)
                        {
                              case CaptureFileRules.FormatMode.Comma:
                                    rbComma.Checked = true;
                                    break;
                              case CaptureFileRules.FormatMode.Tab:
                                    rbTab.Checked = true;
                                    break;
                              case CaptureFileRules.FormatMode.NewLine:
                                    rbNewLine.Checked = true;
                                    break;
                              case CaptureFileRules.FormatMode.CommaAndNewLine:
                                    rbCommaAndNewLine.Checked = true;
                                    break;
                              case CaptureFileRules.FormatMode.TabAndNewLine:
                                    rbTabAndNewLine.Checked = true;
                                    break;
                        }

                        switch (_rules.OffsetFormat)
                        {
                              case CaptureFileRules.NumberFormat.Decimal:
                                    rbOffsetDecimal.Checked = true;
                                    break;
                              case CaptureFileRules.NumberFormat.Hexadecimal:
                                    rbOffsetHexadecimal.Checked = true;
                                    break;
                        }

                        // The combo is a drop-down list of "8", "16" and "32"; when the text
                        // matches an item, the selection change runs
                        // comboBytesPerLine_SelectedIndexChanged, which also enables or disables
                        // the 8- and 16-byte split boxes.
                        comboBytesPerLine.Text = _rules.BytesPerLine.ToString();
                        cbUseHexSpacing.Checked = _rules.UseHexSpacing;
                        cbLowercaseHex.Checked = _rules.LowercaseHex;
                        cbShowAllLines.Checked = _rules.ShowAllRawDataLines;

                        // Set last; each raises a ValueChanged handler that copies the value back
                        // into _rules.
                        PaddingLeftRight.Value = _rules.PaddingLeftRight;
                        PaddingTopBottom.Value = _rules.PaddingTopBottom;
                  }
            }

            /// <summary>
            /// Hands the designer's OK button to BasePropertyDialog.
            /// </summary>
            protected override Button OkButton
            {
                  get { return okButton; }
            }

            /// <summary>
            /// Store is called before the read-only check, so it runs in both modes; only setting
            /// DialogResult, which closes a modal form with OK, depends on ReadOnlyMode.
            /// </summary>
            private void okButton_Click(object sender, EventArgs e)
            {
                  // Goes through the getter so _rules reflects every control before it is stored.
                  _rules = Rules;
                  _rules.Store();
                  if (!ReadOnlyMode)
                  {
                      DialogResult = DialogResult.OK;
                  }
            }

            /// <summary>
            /// Shorthand for a preview refresh that keeps column widths as they are.
            /// </summary>
            private void ApplyViewSettings()
            {
                  ApplyViewSettings(false);
            }

            /// <summary>
            /// Forwards to the table's own ApplyViewSettings when a table was supplied;
            /// adjustWidths is true for changes that alter how wide cells get, such as spacing,
            /// bytes per line and left-right padding.
            /// </summary>
            private void ApplyViewSettings(bool adjustWidths)
            {
                  if (captureTable != null)
                  {
                        captureTable.ApplyViewSettings(adjustWidths);
                  }
            }

            /// <summary>
            /// Sets or clears one bit of a rules field passed by ref, so the caller's _rules field
            /// is updated in place, then refreshes the preview.
            /// </summary>
            private void AssignOptionBit(ref int option, int bitMask, bool value, bool adjustWidths)
            {
                  if (value)
                  {
                        option = option | bitMask;
                  }
                  else
                  {
                        // Clearing keeps the other bits: with option 0x105 and bitMask 0x100,
                        // option & ~0x100 gives 0x005.
                        option = option & ~bitMask;
                  }

                  ApplyViewSettings(adjustWidths);
            }

            /// <summary>
            /// Left-right padding changes cell width, so widths are recalculated.
            /// </summary>
            private void PaddingLeftRight_ValueChanged(object sender, EventArgs e)
            {
                  _rules.PaddingLeftRight = (int) PaddingLeftRight.Value;
                  ApplyViewSettings(true);
            }

            /// <summary>
            /// Top-bottom padding only affects row height, so widths are left alone.
            /// </summary>
            private void PaddingTopBottom_ValueChanged(object sender, EventArgs e)
            {
                  _rules.PaddingTopBottom = (int) PaddingTopBottom.Value;
                  ApplyViewSettings();
            }

            /// <summary>
            /// The ten spacing handlers below pass true because a split adds characters to each
            /// hexadecimal or alphanumeric cell.
            /// </summary>
            private void cbAlphaSpacing16Bytes_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.AlphaSpacing, 0x10, cbAlphaSpacing16Bytes.Checked, true);
            }

            private void cbAlphaSpacing1Byte_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.AlphaSpacing, 0x1, cbAlphaSpacing1Byte.Checked, true);
            }

            private void cbAlphaSpacing2Bytes_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.AlphaSpacing, 0x2, cbAlphaSpacing2Bytes.Checked, true);
            }

            private void cbAlphaSpacing4Bytes_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.AlphaSpacing, 0x4, cbAlphaSpacing4Bytes.Checked, true);
            }

            private void cbAlphaSpacing8Bytes_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.AlphaSpacing, 0x8, cbAlphaSpacing8Bytes.Checked, true);
            }

            /// <summary>
            /// Column toggles pass false: they show or hide a column rather than change a width.
            /// </summary>
            private void cbAlphanumeric_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.Columns, 0x800, cbAlphanumeric.Checked, false);
            }

            private void cbDate_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.Columns, 2, cbDate.Checked, false);
            }

            private void cbDirection_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.Columns, 0x20, cbDirection.Checked, false);
            }

            private void cbHexSpacing16Bytes_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.HexSpacing, 0x10, cbHexSpacing16Bytes.Checked, true);
            }

            private void cbHexSpacing1Byte_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.HexSpacing, 0x1, cbHexSpacing1Byte.Checked, true);
            }

            private void cbHexSpacing2Bytes_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.HexSpacing, 0x2, cbHexSpacing2Bytes.Checked, true);
            }

            private void cbHexSpacing4Bytes_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.HexSpacing, 0x4, cbHexSpacing4Bytes.Checked, true);
            }

            private void cbHexSpacing8Bytes_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.HexSpacing, 0x8, cbHexSpacing8Bytes.Checked, true);
            }

            private void cbHexadecimal_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.Columns, 0x400, cbHexadecimal.Checked, false);
            }

            private void cbLineNo_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.Columns, 1, cbLineNo.Checked, false);
            }

            /// <summary>
            /// Letter case does not change the width of a hexadecimal digit, so no width adjustment
            /// is requested.
            /// </summary>
            private void cbLowercaseHex_CheckedChanged(object sender, EventArgs e)
            {
                  _rules.LowercaseHex = cbLowercaseHex.Checked;
                  ApplyViewSettings();
            }

            private void cbMessage_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.Columns, 0x100, cbMessage.Checked, false);
            }

            private void cbOffset_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.Columns, 0x200, cbOffset.Checked, false);
            }

            private void cbProtocol_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.Columns, 0x40, cbProtocol.Checked, false);
            }

            private void cbRemarks_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.Columns, 0x80, cbRemarks.Checked, false);
            }

            private void cbShowAllLines_CheckedChanged(object sender, EventArgs e)
            {
                  _rules.ShowAllRawDataLines = cbShowAllLines.Checked;
                  ApplyViewSettings();
            }

            private void cbSource_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.Columns, 8, cbSource.Checked, false);
            }

            private void cbTarget_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.Columns, 0x10, cbTarget.Checked, false);
            }

            private void cbTime_CheckedChanged(object sender, EventArgs e)
            {
                  AssignOptionBit(ref _rules.Columns, 4, cbTime.Checked, false);
            }

            /// <summary>
            /// While the hexadecimal spacing is reused, the alphanumeric split boxes are disabled
            /// but keep their checked state and their AlphaSpacing bits.
            /// </summary>
            private void cbUseHexSpacing_CheckedChanged(object sender, EventArgs e)
            {
                  _rules.UseHexSpacing = cbUseHexSpacing.Checked;
                  alphaSpacingGroup.Enabled = !_rules.UseHexSpacing;
                  ApplyViewSettings(true);
            }

            /// <summary>
            /// Parses the chosen count into _rules; a failed parse leaves 0.
            /// </summary>
            private void comboBytesPerLine_SelectedIndexChanged(object sender, EventArgs e)
            {
                  int.TryParse(comboBytesPerLine.Text, out _rules.BytesPerLine);

                  cbHexSpacing8Bytes.Enabled =
                      cbAlphaSpacing8Bytes.Enabled = _rules.BytesPerLine > 8;
                  cbHexSpacing16Bytes.Enabled =
                      cbAlphaSpacing16Bytes.Enabled = _rules.BytesPerLine > 16;

                  ApplyViewSettings(true);
            }

            /// <summary>
            /// The five delimiter handlers each write their own mode without reading Checked, so
            /// they also run when their radio is unchecked.
            /// </summary>
            private void rbCommaAndNewLine_CheckedChanged(object sender, EventArgs e)
            {
                  _rules.MessageFormatMode = CaptureFileRules.FormatMode.CommaAndNewLine;
                  ApplyViewSettings();
            }

            private void rbComma_CheckedChanged(object sender, EventArgs e)
            {
                  _rules.MessageFormatMode = CaptureFileRules.FormatMode.Comma;
                  ApplyViewSettings();
            }

            private void rbNewLine_CheckedChanged(object sender, EventArgs e)
            {
                  _rules.MessageFormatMode = CaptureFileRules.FormatMode.NewLine;
                  ApplyViewSettings();
            }

            /// <summary>
            /// Like the delimiter handlers, the two offset handlers ignore Checked; the getter
            /// re-reads rbOffsetDecimal when the rules are returned.
            /// </summary>
            private void rbOffsetDecimal_CheckedChanged(object sender, EventArgs e)
            {
                  _rules.OffsetFormat = CaptureFileRules.NumberFormat.Decimal;
                  ApplyViewSettings();
            }

            private void rbOffsetHexadecimal_CheckedChanged(object sender, EventArgs e)
            {
                  _rules.OffsetFormat = CaptureFileRules.NumberFormat.Hexadecimal;
                  ApplyViewSettings();
            }

            private void rbTabAndNewLine_CheckedChanged(object sender, EventArgs e)
            {
                  _rules.MessageFormatMode = CaptureFileRules.FormatMode.TabAndNewLine;
                  ApplyViewSettings();
            }

            private void rbTab_CheckedChanged(object sender, EventArgs e)
            {
                  _rules.MessageFormatMode = CaptureFileRules.FormatMode.Tab;
                  ApplyViewSettings();
            }
      }
}
