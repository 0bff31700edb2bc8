/*
 * Shows and edits the settings of a sixteen-channel digital input module, read from and written
 * back to a SettingsDictionary as encoded strings. The constructor keeps the dictionary and
 * processor id, builds the controls, and then CustomInitialize decodes the stored strings into
 * them. GetModuleSettings runs the same encodings in reverse and produces a new dictionary: two
 * hex bit masks, a fixed-width string of digits and a comma-separated list of three-character
 * entries. The two methods read and write the same character positions, so a change to one format
 * must be made in both. The buttons and the protocol combo only change control state, and nothing
 * leaves the control until GetModuleSettings is called.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.DiagControls
{
	/// <summary>
	/// This panel edits the input inversion mask, the event logging mask, debounce filters, seven
	/// counter channels, and the event log protocol. It converts between these controls and the
	/// encoded strings held in a SettingsDictionary.
	/// </summary>
	public class ConfigCtrl_DI10 : UserControl
	{
		/// <summary>
		/// Passed unchanged to the SettingsDictionary that GetModuleSettings creates, so its output
		/// carries the same processor id as the input.
		/// </summary>
		private readonly int _processorId;
		/// <summary>
		/// Read by CustomInitialize and by GetModuleSettings. This control adds nothing to it, and
		/// it holds the caller's instance, not a copy.
		/// </summary>
		private readonly SettingsDictionary _settings;
		private readonly IContainer components = null;
		private Button chInvButton;
		private CheckBox checkBox28;
		private CheckBox chkInv1;
		private CheckBox chkInv10;
		private CheckBox chkInv11;
		private CheckBox chkInv12;
		private CheckBox chkInv13;
		private CheckBox chkInv14;
		private CheckBox chkInv15;
		private CheckBox chkInv16;
		private CheckBox chkInv2;
		private CheckBox chkInv3;
		private CheckBox chkInv4;
		private CheckBox chkInv5;
		private CheckBox chkInv6;
		private CheckBox chkInv7;
		private CheckBox chkInv8;
		private CheckBox chkInv9;
		private CheckBox chkSoE1;
		private CheckBox chkSoE10;
		private CheckBox chkSoE11;
		private CheckBox chkSoE12;
		private CheckBox chkSoE13;
		private CheckBox chkSoE14;
		private CheckBox chkSoE15;
		private CheckBox chkSoE16;
		private CheckBox chkSoE2;
		private CheckBox chkSoE3;
		private CheckBox chkSoE4;
		private CheckBox chkSoE5;
		private CheckBox chkSoE6;
		private CheckBox chkSoE7;
		private CheckBox chkSoE8;
		private CheckBox chkSoE9;
		private ComboBox cmbCntType1;
		private ComboBox cmbCntType2;
		private ComboBox cmbCntType3;
		private ComboBox cmbCntType4;
		private ComboBox cmbCntType5;
		private ComboBox cmbCntType6;
		private ComboBox cmbCntType7;
		private ComboBox cmbDb1;
		private ComboBox cmbDb2;
		private ComboBox cmbDb3;
		private ComboBox cmbDb4;
		private NumericUpDown countCh1Numeric;
		private NumericUpDown countCh2Numeric;
		private NumericUpDown countCh3Numeric;
		private NumericUpDown countCh4Numeric;
		private NumericUpDown countCh5Numeric;
		private NumericUpDown countCh6Numeric;
		private NumericUpDown countCh7Numeric;
		private GroupBox groupBox1;
		private GroupBox groupBox6;
		private GroupBox groupBox7;
		private GroupBox groupBox8;
		private Label label12;
		private Label label13;
		private Label label14;
		private Label label15;
		private Label label16;
		private Label label17;
		private Label label3;
		private Label label4;
		private NumericUpDown priorityNumeric;
		private Button seqOfEvButton;
		private GroupBox soeLogsGroup;
		private ComboBox soeProtocolCombo;
		private NumericUpDown usertypeNumeric;

		/// <summary>
		/// settings is only read here, so the same instance can later be compared with the result
		/// of GetModuleSettings.
		/// </summary>
		public ConfigCtrl_DI10(SettingsDictionary settings, int processorId)
		{
			_settings = settings;
			_processorId = processorId;
			InitializeComponent();
			// This has to run after InitializeComponent, because it fills controls that
			// InitializeComponent creates.
			CustomInitialize();
		}

		/// <summary>
		/// This builds a new dictionary from the current control values. _settings is left
		/// unchanged.
		/// </summary>
		public SettingsDictionary GetModuleSettings()
		{
			// Every key is added to this fresh instance, so a key in _settings that is not among
			// the seven written below does not appear in the result.
			SettingsDictionary settingsDictionary = new SettingsDictionary(_processorId);
			// Channel 16 goes first, so channel 1 ends up as the least significant bit. For
			// example, with only channels 1 and 3 checked the string is "0000000000000101", which
			// parses to 5 and is stored as "5".
			string text = Convert.ToInt32(chkInv16.Checked)
				.ToString() + Convert.ToInt32(chkInv15.Checked) + Convert.ToInt32(chkInv14.Checked) + Convert.ToInt32(chkInv13.Checked) + Convert.ToInt32(chkInv12.Checked) + Convert.ToInt32(chkInv11.Checked) + Convert.ToInt32(chkInv10.Checked) + Convert.ToInt32(chkInv9.Checked) + Convert.ToInt32(chkInv8.Checked) + Convert.ToInt32(chkInv7.Checked) + Convert.ToInt32(chkInv6.Checked) + Convert.ToInt32(chkInv5.Checked) + Convert.ToInt32(chkInv4.Checked) + Convert.ToInt32(chkInv3.Checked) + Convert.ToInt32(chkInv2.Checked) + Convert.ToInt32(chkInv1.Checked);
			// Sixteen binary digits fit easily in an int. All boxes checked gives 65535, which is
			// stored as "FFFF". No boxes checked gives 0, stored as "0".
			int value = Convert.ToInt32(text, 2);
			// The hex is uppercase and has no leading zeros. CustomInitialize pads the binary form
			// back to 16 digits when it reads it.
			settingsDictionary.Add("InvertMask", Convert.ToString(value, 16).ToUpper());
			// The event log mask uses the same channel-to-bit order as InvertMask, so both are
			// decoded by the same index pattern.
			string text2 = Convert.ToInt32(chkSoE16.Checked)
				.ToString() + Convert.ToInt32(chkSoE15.Checked) + Convert.ToInt32(chkSoE14.Checked) + Convert.ToInt32(chkSoE13.Checked) + Convert.ToInt32(chkSoE12.Checked) + Convert.ToInt32(chkSoE11.Checked) + Convert.ToInt32(chkSoE10.Checked) + Convert.ToInt32(chkSoE9.Checked) + Convert.ToInt32(chkSoE8.Checked) + Convert.ToInt32(chkSoE7.Checked) + Convert.ToInt32(chkSoE6.Checked) + Convert.ToInt32(chkSoE5.Checked) + Convert.ToInt32(chkSoE4.Checked) + Convert.ToInt32(chkSoE3.Checked) + Convert.ToInt32(chkSoE2.Checked) + Convert.ToInt32(chkSoE1.Checked);
			int value2 = Convert.ToInt32(text2, 2);
			settingsDictionary.Add("SoEMask", Convert.ToString(value2, 16).ToUpper());
			// This is four characters, one per group of four channels, with channels 13-16 first.
			// Each character is a combo index from 0 to 7. CustomInitialize reads them back by
			// fixed position, so each entry must stay exactly one character wide.
			string text3 = Math.Max(cmbDb4.SelectedIndex, 0).ToString() + Math.Max(cmbDb3.SelectedIndex, 0) + Math.Max(cmbDb2.SelectedIndex, 0) + Math.Max(cmbDb1.SelectedIndex, 0);
			// Math.Max turns an empty selection (-1) into 0, the first item. For example, Ch.1-4
			// at 10 ms (index 3) with the other groups at None gives "0003".
			settingsDictionary.Add("DebounceFilters", text3);
			// Each channel is written as a type index plus one hex digit for its channel minus 1,
			// and channels are separated by commas. Because the channel is limited to 1-16, the
			// hex digit is 0-F and every entry is three characters. For example, Pulse Count on
			// channel 12 becomes "2B".
			string value3 = Math.Max(cmbCntType1.SelectedIndex, 0).ToString() + Convert.ToString((long)countCh1Numeric.Value - 1L, 16) + "," + Math.Max(cmbCntType2.SelectedIndex, 0) + Convert.ToString((long)countCh2Numeric.Value - 1L, 16) + "," + Math.Max(cmbCntType3.SelectedIndex, 0) + Convert.ToString((long)countCh3Numeric.Value - 1L, 16) + "," + Math.Max(cmbCntType4.SelectedIndex, 0) + Convert.ToString((long)countCh4Numeric.Value - 1L, 16) + "," + Math.Max(cmbCntType5.SelectedIndex, 0) + Convert.ToString((long)countCh5Numeric.Value - 1L, 16) + "," + Math.Max(cmbCntType6.SelectedIndex, 0) + Convert.ToString((long)countCh6Numeric.Value - 1L, 16) + "," + Math.Max(cmbCntType7.SelectedIndex, 0) + Convert.ToString((long)countCh7Numeric.Value - 1L, 16);
			// Convert.ToString with base 16 produces lowercase digits here, unlike the uppercased
			// masks. CustomInitialize parses either case. Seven entries of None on channel 1 give
			// "00,00,00,00,00,00,00", which is 20 characters.
			settingsDictionary.Add("CounterChannels", value3);
			// Both values are written in decimal and read back with int.Parse. They are written
			// even when the log group is disabled.
			settingsDictionary.Add("UserType", usertypeNumeric.Value.ToString());
			settingsDictionary.Add("Priority", priorityNumeric.Value.ToString());
			_settings.GetInt("soe_protocol", 1);
			// Index 0 writes code 1 and index 1 writes code 8. Any other index, including no
			// selection, also writes 1.
			switch (soeProtocolCombo.SelectedIndex)
			{
			case 0:
				settingsDictionary.Add("soe_protocol", "1");
				break;
			case 1:
				settingsDictionary.Add("soe_protocol", "8");
				break;
			default:
				settingsDictionary.Add("soe_protocol", "1");
				break;
			}
			// The result always holds seven keys, including soe_protocol, whatever the current
			// selections are.
			return settingsDictionary;
		}

		/// <summary>
		/// Values are applied in a fixed order: event log mask, invert mask, debounce, counters,
		/// user type and priority, then protocol. A malformed stored string makes Convert,
		/// Substring or a control setter throw partway through, and the exception leaves the
		/// constructor.
		/// </summary>
		private void CustomInitialize()
		{
			// The saved values are loaded only when all six keys are present. Otherwise every
			// control keeps its designer default. soe_protocol is handled separately below.
			if (_settings.ContainsKey("InvertMask") && _settings.ContainsKey("SoEMask") && _settings.ContainsKey("DebounceFilters") && _settings.ContainsKey("CounterChannels") && _settings.ContainsKey("UserType") && _settings.ContainsKey("Priority"))
			{
				// Example: "5" parses to 5, whose binary form "101" is padded to
				// "0000000000000101". Index 15 checks chkSoE1, index 13 checks chkSoE3, and the
				// rest stay clear. PadLeft never shortens, so a stored value above FFFF would
				// produce more than 16 digits and shift the bits the indices below select.
				int value = Convert.ToInt32(_settings.Get("SoEMask"), 16);
				// Padding to 16 digits puts the bit for channel 1 at index 15 and the bit for
				// channel 16 at index 0.
				string text = Convert.ToString(value, 2).PadLeft(16, '0');
				// Each digit is "0" or "1", and Convert.ToBoolean turns any nonzero int into true.
				chkSoE1.Checked = Convert.ToBoolean(Convert.ToInt32(text.Substring(15, 1)));
				chkSoE2.Checked = Convert.ToBoolean(Convert.ToInt32(text.Substring(14, 1)));
				chkSoE3.Checked = Convert.ToBoolean(Convert.ToInt32(text.Substring(13, 1)));
				chkSoE4.Checked = Convert.ToBoolean(Convert.ToInt32(text.Substring(12, 1)));
				chkSoE5.Checked = Convert.ToBoolean(Convert.ToInt32(text.Substring(11, 1)));
				chkSoE6.Checked = Convert.ToBoolean(Convert.ToInt32(text.Substring(10, 1)));
				chkSoE7.Checked = Convert.ToBoolean(Convert.ToInt32(text.Substring(9, 1)));
				chkSoE8.Checked = Convert.ToBoolean(Convert.ToInt32(text.Substring(8, 1)));
				chkSoE9.Checked = Convert.ToBoolean(Convert.ToInt32(text.Substring(7, 1)));
				chkSoE10.Checked = Convert.ToBoolean(Convert.ToInt32(text.Substring(6, 1)));
				chkSoE11.Checked = Convert.ToBoolean(Convert.ToInt32(text.Substring(5, 1)));
				chkSoE12.Checked = Convert.ToBoolean(Convert.ToInt32(text.Substring(4, 1)));
				chkSoE13.Checked = Convert.ToBoolean(Convert.ToInt32(text.Substring(3, 1)));
				chkSoE14.Checked = Convert.ToBoolean(Convert.ToInt32(text.Substring(2, 1)));
				chkSoE15.Checked = Convert.ToBoolean(Convert.ToInt32(text.Substring(1, 1)));
				chkSoE16.Checked = Convert.ToBoolean(Convert.ToInt32(text.Substring(0, 1)));
				// InvertMask is decoded exactly as SoEMask above, with the same index-to-channel
				// mapping.
				int value2 = Convert.ToInt32(_settings.Get("InvertMask"), 16);
				string text2 = Convert.ToString(value2, 2).PadLeft(16, '0');
				chkInv1.Checked = Convert.ToBoolean(Convert.ToInt32(text2.Substring(15, 1)));
				chkInv2.Checked = Convert.ToBoolean(Convert.ToInt32(text2.Substring(14, 1)));
				chkInv3.Checked = Convert.ToBoolean(Convert.ToInt32(text2.Substring(13, 1)));
				chkInv4.Checked = Convert.ToBoolean(Convert.ToInt32(text2.Substring(12, 1)));
				chkInv5.Checked = Convert.ToBoolean(Convert.ToInt32(text2.Substring(11, 1)));
				chkInv6.Checked = Convert.ToBoolean(Convert.ToInt32(text2.Substring(10, 1)));
				chkInv7.Checked = Convert.ToBoolean(Convert.ToInt32(text2.Substring(9, 1)));
				chkInv8.Checked = Convert.ToBoolean(Convert.ToInt32(text2.Substring(8, 1)));
				chkInv9.Checked = Convert.ToBoolean(Convert.ToInt32(text2.Substring(7, 1)));
				chkInv10.Checked = Convert.ToBoolean(Convert.ToInt32(text2.Substring(6, 1)));
				chkInv11.Checked = Convert.ToBoolean(Convert.ToInt32(text2.Substring(5, 1)));
				chkInv12.Checked = Convert.ToBoolean(Convert.ToInt32(text2.Substring(4, 1)));
				chkInv13.Checked = Convert.ToBoolean(Convert.ToInt32(text2.Substring(3, 1)));
				chkInv14.Checked = Convert.ToBoolean(Convert.ToInt32(text2.Substring(2, 1)));
				chkInv15.Checked = Convert.ToBoolean(Convert.ToInt32(text2.Substring(1, 1)));
				chkInv16.Checked = Convert.ToBoolean(Convert.ToInt32(text2.Substring(0, 1)));
				// The string is read right to left, with position 3 going to Ch.1-4. It needs at
				// least four characters. A digit above 7 is past the eight items in these combos,
				// so the SelectedIndex setter throws.
				cmbDb1.SelectedIndex = Convert.ToInt32(_settings.Get("DebounceFilters").Substring(3, 1));
				cmbDb2.SelectedIndex = Convert.ToInt32(_settings.Get("DebounceFilters").Substring(2, 1));
				cmbDb3.SelectedIndex = Convert.ToInt32(_settings.Get("DebounceFilters").Substring(1, 1));
				cmbDb4.SelectedIndex = Convert.ToInt32(_settings.Get("DebounceFilters").Substring(0, 1));
				// Type digits must be 0-3 to match the four items in each counter type combo.
				cmbCntType1.SelectedIndex = Convert.ToInt32(_settings.Get("CounterChannels").Substring(0, 1));
				// Adding 1 undoes the minus 1 applied when saving. Hex digits 0-F map back to
				// 1-16, which is the range these NumericUpDown controls accept. A value outside
				// that range makes the Value setter throw.
				countCh1Numeric.Value = (decimal)(Convert.ToInt32(_settings.Get("CounterChannels").Substring(1, 1), 16) + 1);
				// Entries are three characters apart, so the type digits sit at 0, 3, 6, ... and
				// the channel digits at 1, 4, 7, ...
				cmbCntType2.SelectedIndex = Convert.ToInt32(_settings.Get("CounterChannels").Substring(3, 1));
				countCh2Numeric.Value = (decimal)(Convert.ToInt32(_settings.Get("CounterChannels").Substring(4, 1), 16) + 1);
				cmbCntType3.SelectedIndex = Convert.ToInt32(_settings.Get("CounterChannels").Substring(6, 1));
				countCh3Numeric.Value = (decimal)(Convert.ToInt32(_settings.Get("CounterChannels").Substring(7, 1), 16) + 1);
				cmbCntType4.SelectedIndex = Convert.ToInt32(_settings.Get("CounterChannels").Substring(9, 1));
				countCh4Numeric.Value = (decimal)(Convert.ToInt32(_settings.Get("CounterChannels").Substring(10, 1), 16) + 1);
				cmbCntType5.SelectedIndex = Convert.ToInt32(_settings.Get("CounterChannels").Substring(12, 1));
				countCh5Numeric.Value = (decimal)(Convert.ToInt32(_settings.Get("CounterChannels").Substring(13, 1), 16) + 1);
				cmbCntType6.SelectedIndex = Convert.ToInt32(_settings.Get("CounterChannels").Substring(15, 1));
				countCh6Numeric.Value = (decimal)(Convert.ToInt32(_settings.Get("CounterChannels").Substring(16, 1), 16) + 1);
				cmbCntType7.SelectedIndex = Convert.ToInt32(_settings.Get("CounterChannels").Substring(18, 1));
				// Position 19 is the last one read, so CounterChannels needs at least 20
				// characters. That is exactly the length seven entries with six commas produce.
				countCh7Numeric.Value = (decimal)(Convert.ToInt32(_settings.Get("CounterChannels").Substring(19, 1), 16) + 1);
				// User type is limited to 0-31 and priority to 0-7. A stored value outside these
				// limits throws here.
				usertypeNumeric.Value = int.Parse(_settings.Get("UserType"));
				priorityNumeric.Value = int.Parse(_settings.Get("Priority"));
			}
			// This is read even when the six-key check above failed, so the protocol combo is
			// always filled. A missing key gives the default 1.
			int num = _settings.GetInt("soe_protocol", 1);
			soeProtocolCombo.Items.Clear();
			// These two items replace the designer's placeholder list. Index 0 is the base
			// protocol (code 1) and index 1 is DNP3 (code 8). GetModuleSettings relies on this
			// same order.
			soeProtocolCombo.Items.Add(ToolboxApplication.Brand.BaseProtocol);
			soeProtocolCombo.Items.Add("DNP3");
			// Any code other than 1 or 8 falls back to the base protocol. Setting SelectedIndex
			// raises SelectedIndexChanged, which also sets whether the log group is enabled.
			switch (num)
			{
			case 1:
				soeProtocolCombo.SelectedIndex = 0;
				break;
			case 8:
				soeProtocolCombo.SelectedIndex = 1;
				break;
			default:
				soeProtocolCombo.SelectedIndex = 0;
				break;
			}
		}

		/// <summary>
		/// Returns true only for non-empty strings of ASCII digits whose value is 1-16. For
		/// example, "07" gives 7 and passes, while "017" gives 17 and fails. A digit string too
		/// long for an int makes Convert.ToInt32 throw OverflowException instead of returning
		/// false. Because "$" also matches before a final newline, "5\n" passes the pattern, and
		/// Convert.ToInt32 accepts the trailing whitespace.
		/// </summary>
		private bool IsValidDIChannel(string ChNumber)
		{
			// The empty string is rejected first because the pattern below also matches an empty
			// string.
			if (ChNumber.Length == 0)
			{
				return false;
			}
			Regex regex = new Regex("^[0-9]*$");
			if (!regex.IsMatch(ChNumber))
			{
				return false;
			}
			int num = Convert.ToInt32(ChNumber);
			// Only channel numbers 1 to 16 are accepted.
			if (num < 1 || num > 16)
			{
				return false;
			}
			return true;
		}

		private void chInvButton_Click(object sender, EventArgs e)
		{
			// Every box takes the opposite of channel 1's state, so a mix of checked and unchecked
			// boxes becomes uniform in one click.
			bool flag = !chkInv1.Checked;
			chkInv1.Checked = flag;
			chkInv2.Checked = flag;
			chkInv3.Checked = flag;
			chkInv4.Checked = flag;
			chkInv5.Checked = flag;
			chkInv6.Checked = flag;
			chkInv7.Checked = flag;
			chkInv8.Checked = flag;
			chkInv9.Checked = flag;
			chkInv10.Checked = flag;
			chkInv11.Checked = flag;
			chkInv12.Checked = flag;
			chkInv13.Checked = flag;
			chkInv14.Checked = flag;
			chkInv15.Checked = flag;
			chkInv16.Checked = flag;
		}

		private void seqOfEvButton_Click(object sender, EventArgs e)
		{
			// This toggle follows chkSoE1 in the same way.
			bool flag = !chkSoE1.Checked;
			chkSoE1.Checked = flag;
			chkSoE2.Checked = flag;
			chkSoE3.Checked = flag;
			chkSoE4.Checked = flag;
			chkSoE5.Checked = flag;
			chkSoE6.Checked = flag;
			chkSoE7.Checked = flag;
			chkSoE8.Checked = flag;
			chkSoE9.Checked = flag;
			chkSoE10.Checked = flag;
			chkSoE11.Checked = flag;
			chkSoE12.Checked = flag;
			chkSoE13.Checked = flag;
			chkSoE14.Checked = flag;
			chkSoE15.Checked = flag;
			chkSoE16.Checked = flag;
		}

		/// <summary>
		/// Also runs when CustomInitialize sets SelectedIndex, so the group's enabled state matches
		/// the loaded protocol from the start. Disabling the group only blocks editing.
		/// GetModuleSettings still reads both values.
		/// </summary>
		private void soeProtocolCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			// User type and priority can be edited only under the base protocol.
			bool enabled = soeProtocolCombo.SelectedIndex == 0;
			soeLogsGroup.Enabled = enabled;
		}

		protected override void Dispose(bool disposing)
		{
			// components is readonly and starts as null, so this branch is skipped. base.Dispose
			// disposes the child controls held in Controls.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sets the limits the encoders depend on: counter channel boxes are 1-16, user type tops
		/// out at 31 and priority at 7, debounce combos have eight items and counter type combos
		/// four. Item order fixes the index stored for each choice. BeginInit and EndInit bracket
		/// each NumericUpDown, so Value is set while the Minimum and Maximum are still being
		/// applied. Button clicks and the protocol combo's handler are attached here.
		/// </summary>
		protected void InitializeComponent()
		{
			soeLogsGroup = new GroupBox();
			priorityNumeric = new NumericUpDown();
			usertypeNumeric = new NumericUpDown();
			label13 = new Label();
			label12 = new Label();
			groupBox8 = new GroupBox();
			countCh7Numeric = new NumericUpDown();
			countCh6Numeric = new NumericUpDown();
			countCh2Numeric = new NumericUpDown();
			countCh5Numeric = new NumericUpDown();
			countCh4Numeric = new NumericUpDown();
			countCh3Numeric = new NumericUpDown();
			countCh1Numeric = new NumericUpDown();
			label4 = new Label();
			label3 = new Label();
			cmbCntType7 = new ComboBox();
			cmbCntType6 = new ComboBox();
			cmbCntType5 = new ComboBox();
			cmbCntType4 = new ComboBox();
			cmbCntType3 = new ComboBox();
			cmbCntType2 = new ComboBox();
			cmbCntType1 = new ComboBox();
			groupBox7 = new GroupBox();
			label17 = new Label();
			label16 = new Label();
			label15 = new Label();
			label14 = new Label();
			cmbDb4 = new ComboBox();
			cmbDb2 = new ComboBox();
			cmbDb3 = new ComboBox();
			cmbDb1 = new ComboBox();
			groupBox6 = new GroupBox();
			chInvButton = new Button();
			seqOfEvButton = new Button();
			chkSoE16 = new CheckBox();
			chkSoE15 = new CheckBox();
			chkSoE14 = new CheckBox();
			chkInv16 = new CheckBox();
			checkBox28 = new CheckBox();
			chkInv15 = new CheckBox();
			chkInv14 = new CheckBox();
			chkSoE13 = new CheckBox();
			chkInv13 = new CheckBox();
			chkSoE12 = new CheckBox();
			chkInv12 = new CheckBox();
			chkSoE11 = new CheckBox();
			chkInv11 = new CheckBox();
			chkSoE10 = new CheckBox();
			chkInv10 = new CheckBox();
			chkSoE9 = new CheckBox();
			chkInv9 = new CheckBox();
			chkSoE8 = new CheckBox();
			chkInv8 = new CheckBox();
			chkSoE7 = new CheckBox();
			chkInv7 = new CheckBox();
			chkSoE6 = new CheckBox();
			chkInv6 = new CheckBox();
			chkSoE5 = new CheckBox();
			chkInv5 = new CheckBox();
			chkSoE4 = new CheckBox();
			chkInv4 = new CheckBox();
			chkSoE2 = new CheckBox();
			chkInv2 = new CheckBox();
			chkSoE3 = new CheckBox();
			chkInv3 = new CheckBox();
			chkSoE1 = new CheckBox();
			chkInv1 = new CheckBox();
			groupBox1 = new GroupBox();
			soeProtocolCombo = new ComboBox();
			soeLogsGroup.SuspendLayout();
			((ISupportInitialize)priorityNumeric).BeginInit();
			((ISupportInitialize)usertypeNumeric).BeginInit();
			groupBox8.SuspendLayout();
			((ISupportInitialize)countCh7Numeric).BeginInit();
			((ISupportInitialize)countCh6Numeric).BeginInit();
			((ISupportInitialize)countCh2Numeric).BeginInit();
			((ISupportInitialize)countCh5Numeric).BeginInit();
			((ISupportInitialize)countCh4Numeric).BeginInit();
			((ISupportInitialize)countCh3Numeric).BeginInit();
			((ISupportInitialize)countCh1Numeric).BeginInit();
			groupBox7.SuspendLayout();
			groupBox6.SuspendLayout();
			groupBox1.SuspendLayout();
			SuspendLayout();
			soeLogsGroup.Controls.Add(priorityNumeric);
			soeLogsGroup.Controls.Add(usertypeNumeric);
			soeLogsGroup.Controls.Add(label13);
			soeLogsGroup.Controls.Add(label12);
			soeLogsGroup.Location = new Point(118, 328);
			soeLogsGroup.Name = "soeLogsGroup";
			soeLogsGroup.Size = new Size(254, 45);
			soeLogsGroup.TabIndex = 7;
			soeLogsGroup.TabStop = false;
			soeLogsGroup.Text = "Sequence-Of-Events Logs";
			priorityNumeric.Location = new Point(184, 17);
			priorityNumeric.Maximum = new decimal(new int[4]
			{
				7,
				0,
				0,
				0
			});
			priorityNumeric.Name = "priorityNumeric";
			priorityNumeric.Size = new Size(60, 20);
			priorityNumeric.TabIndex = 5;
			usertypeNumeric.Location = new Point(71, 17);
			usertypeNumeric.Maximum = new decimal(new int[4]
			{
				31,
				0,
				0,
				0
			});
			usertypeNumeric.Name = "usertypeNumeric";
			usertypeNumeric.Size = new Size(60, 20);
			usertypeNumeric.TabIndex = 4;
			label13.AutoSize = true;
			label13.Location = new Point(137, 19);
			label13.Name = "label13";
			label13.Size = new Size(41, 13);
			label13.TabIndex = 3;
			label13.Text = "Priority:";
			label12.AutoSize = true;
			label12.Location = new Point(6, 19);
			label12.Name = "label12";
			label12.Size = new Size(59, 13);
			label12.TabIndex = 2;
			label12.Text = "User Type:";
			groupBox8.Controls.Add(countCh7Numeric);
			groupBox8.Controls.Add(countCh6Numeric);
			groupBox8.Controls.Add(countCh2Numeric);
			groupBox8.Controls.Add(countCh5Numeric);
			groupBox8.Controls.Add(countCh4Numeric);
			groupBox8.Controls.Add(countCh3Numeric);
			groupBox8.Controls.Add(countCh1Numeric);
			groupBox8.Controls.Add(label4);
			groupBox8.Controls.Add(label3);
			groupBox8.Controls.Add(cmbCntType7);
			groupBox8.Controls.Add(cmbCntType6);
			groupBox8.Controls.Add(cmbCntType5);
			groupBox8.Controls.Add(cmbCntType4);
			groupBox8.Controls.Add(cmbCntType3);
			groupBox8.Controls.Add(cmbCntType2);
			groupBox8.Controls.Add(cmbCntType1);
			groupBox8.Location = new Point(172, 112);
			groupBox8.Name = "groupBox8";
			groupBox8.Size = new Size(200, 211);
			groupBox8.TabIndex = 6;
			groupBox8.TabStop = false;
			groupBox8.Text = "Counter Inputs";
			countCh7Numeric.Location = new Point(128, 185);
			countCh7Numeric.Maximum = new decimal(new int[4]
			{
				16,
				0,
				0,
				0
			});
			countCh7Numeric.Minimum = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			countCh7Numeric.Name = "countCh7Numeric";
			countCh7Numeric.Size = new Size(60, 20);
			countCh7Numeric.TabIndex = 24;
			countCh7Numeric.Value = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			countCh6Numeric.Location = new Point(128, 160);
			countCh6Numeric.Maximum = new decimal(new int[4]
			{
				16,
				0,
				0,
				0
			});
			countCh6Numeric.Minimum = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			countCh6Numeric.Name = "countCh6Numeric";
			countCh6Numeric.Size = new Size(60, 20);
			countCh6Numeric.TabIndex = 23;
			countCh6Numeric.Value = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			countCh2Numeric.Location = new Point(128, 60);
			countCh2Numeric.Maximum = new decimal(new int[4]
			{
				16,
				0,
				0,
				0
			});
			countCh2Numeric.Minimum = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			countCh2Numeric.Name = "countCh2Numeric";
			countCh2Numeric.Size = new Size(60, 20);
			countCh2Numeric.TabIndex = 22;
			countCh2Numeric.Value = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			countCh5Numeric.Location = new Point(128, 134);
			countCh5Numeric.Maximum = new decimal(new int[4]
			{
				16,
				0,
				0,
				0
			});
			countCh5Numeric.Minimum = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			countCh5Numeric.Name = "countCh5Numeric";
			countCh5Numeric.Size = new Size(60, 20);
			countCh5Numeric.TabIndex = 21;
			countCh5Numeric.Value = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			countCh4Numeric.Location = new Point(128, 110);
			countCh4Numeric.Maximum = new decimal(new int[4]
			{
				16,
				0,
				0,
				0
			});
			countCh4Numeric.Minimum = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			countCh4Numeric.Name = "countCh4Numeric";
			countCh4Numeric.Size = new Size(60, 20);
			countCh4Numeric.TabIndex = 19;
			countCh4Numeric.Value = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			countCh3Numeric.Location = new Point(128, 85);
			countCh3Numeric.Maximum = new decimal(new int[4]
			{
				16,
				0,
				0,
				0
			});
			countCh3Numeric.Minimum = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			countCh3Numeric.Name = "countCh3Numeric";
			countCh3Numeric.Size = new Size(60, 20);
			countCh3Numeric.TabIndex = 18;
			countCh3Numeric.Value = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			countCh1Numeric.Location = new Point(128, 35);
			countCh1Numeric.Maximum = new decimal(new int[4]
			{
				16,
				0,
				0,
				0
			});
			countCh1Numeric.Minimum = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			countCh1Numeric.Name = "countCh1Numeric";
			countCh1Numeric.Size = new Size(60, 20);
			countCh1Numeric.TabIndex = 17;
			countCh1Numeric.Value = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			label4.AutoSize = true;
			label4.Location = new Point(34, 16);
			label4.Name = "label4";
			label4.Size = new Size(31, 13);
			label4.TabIndex = 16;
			label4.Text = "Type";
			label3.AutoSize = true;
			label3.Location = new Point(131, 16);
			label3.Name = "label3";
			label3.Size = new Size(50, 13);
			label3.TabIndex = 15;
			label3.Text = "Ch.(1-16)";
			cmbCntType7.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbCntType7.FormattingEnabled = true;
			cmbCntType7.Items.AddRange(new object[4]
			{
				"None",
				"Freq Count",
				"Pulse Count",
				"Quad Count"
			});
			cmbCntType7.Location = new Point(14, 184);
			cmbCntType7.Name = "cmbCntType7";
			cmbCntType7.Size = new Size(100, 21);
			cmbCntType7.TabIndex = 12;
			cmbCntType6.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbCntType6.FormattingEnabled = true;
			cmbCntType6.Items.AddRange(new object[4]
			{
				"None",
				"Freq Count",
				"Pulse Count",
				"Quad Count"
			});
			cmbCntType6.Location = new Point(14, 159);
			cmbCntType6.Name = "cmbCntType6";
			cmbCntType6.Size = new Size(100, 21);
			cmbCntType6.TabIndex = 10;
			cmbCntType5.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbCntType5.FormattingEnabled = true;
			cmbCntType5.Items.AddRange(new object[4]
			{
				"None",
				"Freq Count",
				"Pulse Count",
				"Quad Count"
			});
			cmbCntType5.Location = new Point(14, 134);
			cmbCntType5.Name = "cmbCntType5";
			cmbCntType5.Size = new Size(100, 21);
			cmbCntType5.TabIndex = 8;
			cmbCntType4.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbCntType4.FormattingEnabled = true;
			cmbCntType4.Items.AddRange(new object[4]
			{
				"None",
				"Freq Count",
				"Pulse Count",
				"Quad Count"
			});
			cmbCntType4.Location = new Point(14, 109);
			cmbCntType4.Name = "cmbCntType4";
			cmbCntType4.Size = new Size(100, 21);
			cmbCntType4.TabIndex = 6;
			cmbCntType3.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbCntType3.FormattingEnabled = true;
			cmbCntType3.Items.AddRange(new object[4]
			{
				"None",
				"Freq Count",
				"Pulse Count",
				"Quad Count"
			});
			cmbCntType3.Location = new Point(14, 84);
			cmbCntType3.Name = "cmbCntType3";
			cmbCntType3.Size = new Size(100, 21);
			cmbCntType3.TabIndex = 4;
			cmbCntType2.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbCntType2.FormattingEnabled = true;
			cmbCntType2.Items.AddRange(new object[4]
			{
				"None",
				"Freq Count",
				"Pulse Count",
				"Quad Count"
			});
			cmbCntType2.Location = new Point(14, 59);
			cmbCntType2.Name = "cmbCntType2";
			cmbCntType2.Size = new Size(100, 21);
			cmbCntType2.TabIndex = 2;
			cmbCntType1.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbCntType1.FormattingEnabled = true;
			cmbCntType1.Items.AddRange(new object[4]
			{
				"None",
				"Freq Count",
				"Pulse Count",
				"Quad Count"
			});
			cmbCntType1.Location = new Point(14, 34);
			cmbCntType1.Name = "cmbCntType1";
			cmbCntType1.Size = new Size(100, 21);
			cmbCntType1.TabIndex = 0;
			groupBox7.Controls.Add(label17);
			groupBox7.Controls.Add(label16);
			groupBox7.Controls.Add(label15);
			groupBox7.Controls.Add(label14);
			groupBox7.Controls.Add(cmbDb4);
			groupBox7.Controls.Add(cmbDb2);
			groupBox7.Controls.Add(cmbDb3);
			groupBox7.Controls.Add(cmbDb1);
			groupBox7.Location = new Point(172, 9);
			groupBox7.Name = "groupBox7";
			groupBox7.Size = new Size(200, 97);
			groupBox7.TabIndex = 5;
			groupBox7.TabStop = false;
			groupBox7.Text = "Debounce Filters";
			label17.AutoSize = true;
			label17.Location = new Point(125, 56);
			label17.Name = "label17";
			label17.Size = new Size(56, 13);
			label17.TabIndex = 19;
			label17.Text = "Ch.(13-16)";
			label16.AutoSize = true;
			label16.Location = new Point(25, 56);
			label16.Name = "label16";
			label16.Size = new Size(44, 13);
			label16.TabIndex = 18;
			label16.Text = "Ch.(5-8)";
			label15.AutoSize = true;
			label15.Location = new Point(125, 15);
			label15.Name = "label15";
			label15.Size = new Size(50, 13);
			label15.TabIndex = 17;
			label15.Text = "Ch.(9-12)";
			label14.AutoSize = true;
			label14.Location = new Point(25, 15);
			label14.Name = "label14";
			label14.Size = new Size(44, 13);
			label14.TabIndex = 16;
			label14.Text = "Ch.(1-4)";
			cmbDb4.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbDb4.FormattingEnabled = true;
			cmbDb4.Items.AddRange(new object[8]
			{
				"None",
				"1 ms",
				"3 ms",
				"10 ms",
				"30 ms",
				"100 ms",
				"250 ms",
				"AC Filter"
			});
			cmbDb4.Location = new Point(112, 70);
			cmbDb4.Name = "cmbDb4";
			cmbDb4.Size = new Size(80, 21);
			cmbDb4.TabIndex = 3;
			cmbDb2.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbDb2.FormattingEnabled = true;
			cmbDb2.Items.AddRange(new object[8]
			{
				"None",
				"1 ms",
				"3 ms",
				"10 ms",
				"30 ms",
				"100 ms",
				"250 ms",
				"AC Filter"
			});
			cmbDb2.Location = new Point(14, 70);
			cmbDb2.Name = "cmbDb2";
			cmbDb2.Size = new Size(80, 21);
			cmbDb2.TabIndex = 1;
			cmbDb3.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbDb3.FormattingEnabled = true;
			cmbDb3.Items.AddRange(new object[8]
			{
				"None",
				"1 ms",
				"3 ms",
				"10 ms",
				"30 ms",
				"100 ms",
				"250 ms",
				"AC Filter"
			});
			cmbDb3.Location = new Point(112, 31);
			cmbDb3.Name = "cmbDb3";
			cmbDb3.Size = new Size(80, 21);
			cmbDb3.TabIndex = 2;
			cmbDb1.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbDb1.FormattingEnabled = true;
			cmbDb1.Items.AddRange(new object[8]
			{
				"None",
				"1 ms",
				"3 ms",
				"10 ms",
				"30 ms",
				"100 ms",
				"250 ms",
				"AC Filter"
			});
			cmbDb1.Location = new Point(14, 31);
			cmbDb1.Name = "cmbDb1";
			cmbDb1.Size = new Size(80, 21);
			cmbDb1.TabIndex = 0;
			groupBox6.Controls.Add(chInvButton);
			groupBox6.Controls.Add(seqOfEvButton);
			groupBox6.Controls.Add(chkSoE16);
			groupBox6.Controls.Add(chkSoE15);
			groupBox6.Controls.Add(chkSoE14);
			groupBox6.Controls.Add(chkInv16);
			groupBox6.Controls.Add(checkBox28);
			groupBox6.Controls.Add(chkInv15);
			groupBox6.Controls.Add(chkInv14);
			groupBox6.Controls.Add(chkSoE13);
			groupBox6.Controls.Add(chkInv13);
			groupBox6.Controls.Add(chkSoE12);
			groupBox6.Controls.Add(chkInv12);
			groupBox6.Controls.Add(chkSoE11);
			groupBox6.Controls.Add(chkInv11);
			groupBox6.Controls.Add(chkSoE10);
			groupBox6.Controls.Add(chkInv10);
			groupBox6.Controls.Add(chkSoE9);
			groupBox6.Controls.Add(chkInv9);
			groupBox6.Controls.Add(chkSoE8);
			groupBox6.Controls.Add(chkInv8);
			groupBox6.Controls.Add(chkSoE7);
			groupBox6.Controls.Add(chkInv7);
			groupBox6.Controls.Add(chkSoE6);
			groupBox6.Controls.Add(chkInv6);
			groupBox6.Controls.Add(chkSoE5);
			groupBox6.Controls.Add(chkInv5);
			groupBox6.Controls.Add(chkSoE4);
			groupBox6.Controls.Add(chkInv4);
			groupBox6.Controls.Add(chkSoE2);
			groupBox6.Controls.Add(chkInv2);
			groupBox6.Controls.Add(chkSoE3);
			groupBox6.Controls.Add(chkInv3);
			groupBox6.Controls.Add(chkSoE1);
			groupBox6.Controls.Add(chkInv1);
			groupBox6.Location = new Point(12, 9);
			groupBox6.Name = "groupBox6";
			groupBox6.Size = new Size(153, 313);
			groupBox6.TabIndex = 4;
			groupBox6.TabStop = false;
			groupBox6.Text = "Digital Inputs";
			chInvButton.Location = new Point(38, 12);
			chInvButton.Margin = new Padding(1);
			chInvButton.Name = "chInvButton";
			chInvButton.Size = new Size(48, 20);
			chInvButton.TabIndex = 38;
			chInvButton.Text = "Ch Inv";
			chInvButton.UseVisualStyleBackColor = true;
			chInvButton.Click += chInvButton_Click;
			seqOfEvButton.Location = new Point(86, 12);
			seqOfEvButton.Name = "seqOfEvButton";
			seqOfEvButton.Size = new Size(62, 20);
			seqOfEvButton.TabIndex = 37;
			seqOfEvButton.Text = "Seq of Ev";
			seqOfEvButton.UseVisualStyleBackColor = true;
			seqOfEvButton.Click += seqOfEvButton_Click;
			chkSoE16.AutoSize = true;
			chkSoE16.Location = new Point(108, 290);
			chkSoE16.Name = "chkSoE16";
			chkSoE16.Size = new Size(15, 14);
			chkSoE16.TabIndex = 31;
			chkSoE16.UseVisualStyleBackColor = true;
			chkSoE15.AutoSize = true;
			chkSoE15.Location = new Point(108, 273);
			chkSoE15.Name = "chkSoE15";
			chkSoE15.Size = new Size(15, 14);
			chkSoE15.TabIndex = 29;
			chkSoE15.UseVisualStyleBackColor = true;
			chkSoE14.AutoSize = true;
			chkSoE14.Location = new Point(108, 256);
			chkSoE14.Name = "chkSoE14";
			chkSoE14.Size = new Size(15, 14);
			chkSoE14.TabIndex = 27;
			chkSoE14.UseVisualStyleBackColor = true;
			chkInv16.AutoSize = true;
			chkInv16.CheckAlign = ContentAlignment.MiddleRight;
			chkInv16.Location = new Point(8, 289);
			chkInv16.Name = "chkInv16";
			chkInv16.Size = new Size(63, 17);
			chkInv16.TabIndex = 30;
			chkInv16.Text = "Ch.16   ";
			chkInv16.UseVisualStyleBackColor = true;
			checkBox28.AutoSize = true;
			checkBox28.CheckAlign = ContentAlignment.MiddleRight;
			checkBox28.Location = new Point(21, 358);
			checkBox28.Name = "checkBox28";
			checkBox28.Size = new Size(51, 17);
			checkBox28.TabIndex = 36;
			checkBox28.Text = "Ch.1 ";
			checkBox28.UseVisualStyleBackColor = true;
			chkInv15.AutoSize = true;
			chkInv15.CheckAlign = ContentAlignment.MiddleRight;
			chkInv15.Location = new Point(8, 272);
			chkInv15.Name = "chkInv15";
			chkInv15.Size = new Size(63, 17);
			chkInv15.TabIndex = 28;
			chkInv15.Text = "Ch.15   ";
			chkInv15.UseVisualStyleBackColor = true;
			chkInv14.AutoSize = true;
			chkInv14.CheckAlign = ContentAlignment.MiddleRight;
			chkInv14.Location = new Point(8, 255);
			chkInv14.Name = "chkInv14";
			chkInv14.Size = new Size(63, 17);
			chkInv14.TabIndex = 26;
			chkInv14.Text = "Ch.14   ";
			chkInv14.UseVisualStyleBackColor = true;
			chkSoE13.AutoSize = true;
			chkSoE13.Location = new Point(108, 239);
			chkSoE13.Name = "chkSoE13";
			chkSoE13.Size = new Size(15, 14);
			chkSoE13.TabIndex = 25;
			chkSoE13.UseVisualStyleBackColor = true;
			chkInv13.AutoSize = true;
			chkInv13.CheckAlign = ContentAlignment.MiddleRight;
			chkInv13.Location = new Point(8, 238);
			chkInv13.Name = "chkInv13";
			chkInv13.Size = new Size(63, 17);
			chkInv13.TabIndex = 24;
			chkInv13.Text = "Ch.13   ";
			chkInv13.UseVisualStyleBackColor = true;
			chkSoE12.AutoSize = true;
			chkSoE12.Location = new Point(108, 222);
			chkSoE12.Name = "chkSoE12";
			chkSoE12.Size = new Size(15, 14);
			chkSoE12.TabIndex = 23;
			chkSoE12.UseVisualStyleBackColor = true;
			chkInv12.AutoSize = true;
			chkInv12.CheckAlign = ContentAlignment.MiddleRight;
			chkInv12.Location = new Point(8, 221);
			chkInv12.Name = "chkInv12";
			chkInv12.Size = new Size(63, 17);
			chkInv12.TabIndex = 22;
			chkInv12.Text = "Ch.12   ";
			chkInv12.UseVisualStyleBackColor = true;
			chkSoE11.AutoSize = true;
			chkSoE11.Location = new Point(108, 205);
			chkSoE11.Name = "chkSoE11";
			chkSoE11.Size = new Size(15, 14);
			chkSoE11.TabIndex = 21;
			chkSoE11.UseVisualStyleBackColor = true;
			chkInv11.AutoSize = true;
			chkInv11.CheckAlign = ContentAlignment.MiddleRight;
			chkInv11.Location = new Point(8, 204);
			chkInv11.Name = "chkInv11";
			chkInv11.Size = new Size(63, 17);
			chkInv11.TabIndex = 20;
			chkInv11.Text = "Ch.11   ";
			chkInv11.UseVisualStyleBackColor = true;
			chkSoE10.AutoSize = true;
			chkSoE10.Location = new Point(108, 188);
			chkSoE10.Name = "chkSoE10";
			chkSoE10.Size = new Size(15, 14);
			chkSoE10.TabIndex = 19;
			chkSoE10.UseVisualStyleBackColor = true;
			chkInv10.AutoSize = true;
			chkInv10.CheckAlign = ContentAlignment.MiddleRight;
			chkInv10.Location = new Point(8, 187);
			chkInv10.Name = "chkInv10";
			chkInv10.Size = new Size(63, 17);
			chkInv10.TabIndex = 18;
			chkInv10.Text = "Ch.10   ";
			chkInv10.UseVisualStyleBackColor = true;
			chkSoE9.AutoSize = true;
			chkSoE9.Location = new Point(108, 171);
			chkSoE9.Name = "chkSoE9";
			chkSoE9.Size = new Size(15, 14);
			chkSoE9.TabIndex = 17;
			chkSoE9.UseVisualStyleBackColor = true;
			chkInv9.AutoSize = true;
			chkInv9.CheckAlign = ContentAlignment.MiddleRight;
			chkInv9.Location = new Point(8, 170);
			chkInv9.Name = "chkInv9";
			chkInv9.Size = new Size(63, 17);
			chkInv9.TabIndex = 16;
			chkInv9.Text = "Ch.9     ";
			chkInv9.UseVisualStyleBackColor = true;
			chkSoE8.AutoSize = true;
			chkSoE8.Location = new Point(108, 154);
			chkSoE8.Name = "chkSoE8";
			chkSoE8.Size = new Size(15, 14);
			chkSoE8.TabIndex = 15;
			chkSoE8.UseVisualStyleBackColor = true;
			chkInv8.AutoSize = true;
			chkInv8.CheckAlign = ContentAlignment.MiddleRight;
			chkInv8.Location = new Point(8, 153);
			chkInv8.Name = "chkInv8";
			chkInv8.Size = new Size(63, 17);
			chkInv8.TabIndex = 14;
			chkInv8.Text = "Ch.8     ";
			chkInv8.UseVisualStyleBackColor = true;
			chkSoE7.AutoSize = true;
			chkSoE7.Location = new Point(108, 137);
			chkSoE7.Name = "chkSoE7";
			chkSoE7.Size = new Size(15, 14);
			chkSoE7.TabIndex = 13;
			chkSoE7.UseVisualStyleBackColor = true;
			chkInv7.AutoSize = true;
			chkInv7.CheckAlign = ContentAlignment.MiddleRight;
			chkInv7.Location = new Point(8, 136);
			chkInv7.Name = "chkInv7";
			chkInv7.Size = new Size(63, 17);
			chkInv7.TabIndex = 12;
			chkInv7.Text = "Ch.7     ";
			chkInv7.UseVisualStyleBackColor = true;
			chkSoE6.AutoSize = true;
			chkSoE6.Location = new Point(108, 120);
			chkSoE6.Name = "chkSoE6";
			chkSoE6.Size = new Size(15, 14);
			chkSoE6.TabIndex = 11;
			chkSoE6.UseVisualStyleBackColor = true;
			chkInv6.AutoSize = true;
			chkInv6.CheckAlign = ContentAlignment.MiddleRight;
			chkInv6.Location = new Point(8, 119);
			chkInv6.Name = "chkInv6";
			chkInv6.Size = new Size(63, 17);
			chkInv6.TabIndex = 10;
			chkInv6.Text = "Ch.6     ";
			chkInv6.UseVisualStyleBackColor = true;
			chkSoE5.AutoSize = true;
			chkSoE5.Location = new Point(108, 103);
			chkSoE5.Name = "chkSoE5";
			chkSoE5.Size = new Size(15, 14);
			chkSoE5.TabIndex = 9;
			chkSoE5.UseVisualStyleBackColor = true;
			chkInv5.AutoSize = true;
			chkInv5.CheckAlign = ContentAlignment.MiddleRight;
			chkInv5.Location = new Point(8, 102);
			chkInv5.Name = "chkInv5";
			chkInv5.Size = new Size(63, 17);
			chkInv5.TabIndex = 8;
			chkInv5.Text = "Ch.5     ";
			chkInv5.UseVisualStyleBackColor = true;
			chkSoE4.AutoSize = true;
			chkSoE4.Location = new Point(108, 86);
			chkSoE4.Name = "chkSoE4";
			chkSoE4.Size = new Size(15, 14);
			chkSoE4.TabIndex = 7;
			chkSoE4.UseVisualStyleBackColor = true;
			chkInv4.AutoSize = true;
			chkInv4.CheckAlign = ContentAlignment.MiddleRight;
			chkInv4.Location = new Point(8, 85);
			chkInv4.Name = "chkInv4";
			chkInv4.Size = new Size(63, 17);
			chkInv4.TabIndex = 6;
			chkInv4.Text = "Ch.4     ";
			chkInv4.UseVisualStyleBackColor = true;
			chkSoE2.AutoSize = true;
			chkSoE2.Location = new Point(108, 52);
			chkSoE2.Name = "chkSoE2";
			chkSoE2.Size = new Size(15, 14);
			chkSoE2.TabIndex = 3;
			chkSoE2.UseVisualStyleBackColor = true;
			chkInv2.AutoSize = true;
			chkInv2.CheckAlign = ContentAlignment.MiddleRight;
			chkInv2.Location = new Point(8, 51);
			chkInv2.Name = "chkInv2";
			chkInv2.Size = new Size(63, 17);
			chkInv2.TabIndex = 2;
			chkInv2.Text = "Ch.2     ";
			chkInv2.UseVisualStyleBackColor = true;
			chkSoE3.AutoSize = true;
			chkSoE3.Location = new Point(108, 69);
			chkSoE3.Name = "chkSoE3";
			chkSoE3.Size = new Size(15, 14);
			chkSoE3.TabIndex = 5;
			chkSoE3.UseVisualStyleBackColor = true;
			chkInv3.AutoSize = true;
			chkInv3.CheckAlign = ContentAlignment.MiddleRight;
			chkInv3.Location = new Point(8, 68);
			chkInv3.Name = "chkInv3";
			chkInv3.Size = new Size(63, 17);
			chkInv3.TabIndex = 4;
			chkInv3.Text = "Ch.3     ";
			chkInv3.UseVisualStyleBackColor = true;
			chkSoE1.AutoSize = true;
			chkSoE1.Location = new Point(108, 35);
			chkSoE1.Name = "chkSoE1";
			chkSoE1.Size = new Size(15, 14);
			chkSoE1.TabIndex = 1;
			chkSoE1.UseVisualStyleBackColor = true;
			chkInv1.AutoSize = true;
			chkInv1.CheckAlign = ContentAlignment.MiddleRight;
			chkInv1.Location = new Point(8, 34);
			chkInv1.Name = "chkInv1";
			chkInv1.Size = new Size(63, 17);
			chkInv1.TabIndex = 0;
			chkInv1.Text = "Ch.1     ";
			chkInv1.UseVisualStyleBackColor = true;
			groupBox1.Controls.Add(soeProtocolCombo);
			groupBox1.Location = new Point(12, 328);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new Size(100, 45);
			groupBox1.TabIndex = 8;
			groupBox1.TabStop = false;
			groupBox1.Text = "S-O-E Protocol";
			soeProtocolCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			soeProtocolCombo.FormattingEnabled = true;
			soeProtocolCombo.Items.AddRange(new object[2]
			{
				"BaseProtocol",
				"DNP3"
			});
			soeProtocolCombo.Location = new Point(9, 17);
			soeProtocolCombo.Name = "soeProtocolCombo";
			soeProtocolCombo.Size = new Size(80, 21);
			soeProtocolCombo.TabIndex = 0;
			soeProtocolCombo.SelectedIndexChanged += soeProtocolCombo_SelectedIndexChanged;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.Controls.Add(groupBox1);
			base.Controls.Add(soeLogsGroup);
			base.Controls.Add(groupBox8);
			base.Controls.Add(groupBox7);
			base.Controls.Add(groupBox6);
			base.Name = "ConfigCtrl_DI10";
			base.Size = new Size(385, 380);
			soeLogsGroup.ResumeLayout(false);
			soeLogsGroup.PerformLayout();
			((ISupportInitialize)priorityNumeric).EndInit();
			((ISupportInitialize)usertypeNumeric).EndInit();
			groupBox8.ResumeLayout(false);
			groupBox8.PerformLayout();
			((ISupportInitialize)countCh7Numeric).EndInit();
			((ISupportInitialize)countCh6Numeric).EndInit();
			((ISupportInitialize)countCh2Numeric).EndInit();
			((ISupportInitialize)countCh5Numeric).EndInit();
			((ISupportInitialize)countCh4Numeric).EndInit();
			((ISupportInitialize)countCh3Numeric).EndInit();
			((ISupportInitialize)countCh1Numeric).EndInit();
			groupBox7.ResumeLayout(false);
			groupBox7.PerformLayout();
			groupBox6.ResumeLayout(false);
			groupBox6.PerformLayout();
			groupBox1.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
