/*
 * A modal dialog that either names a new program with a language or picks an ".STF" file to
 * import, and checks the choice against the shared program collection. Each keystroke, radio
 * change, click and browse ends in SetButtonEnabling, which runs the check for the selected mode,
 * writes that mode's error label and decides whether OK is enabled. The choices are exposed
 * through properties. Language numbers and combo indices are converted both ways through
 * LANGCOMBO. The static _startDirectory carries the last browsed folder across instances.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Data.OleDb;
using RtuAdmin.App.Utilities;    
using Zalnemex.Utilities;
using System.ComponentModel;
using RtuAdmin.Framework;
using ICSharpCode.SharpZipLib.Zip;
 
 
namespace RtuAdmin.App.IsaGrafCs {
    /// <summary>
    /// Summary description for IsaGrafNewProgramForm.
    /// </summary>
    public class IsaGrafNewProgramForm : System.Windows.Forms.Form {
 
        #region Fields
 
        /// <summary>
        /// The constructor uses this collection without a null check, and both name checks call its
        /// Find, so it must not be null.
        /// </summary>
        public IsaGrafPouCollection Programs;
        private System.Windows.Forms.OpenFileDialog openDialog;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage GeneralTab;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton newRadio;
        private System.Windows.Forms.RadioButton importRadio;
        private System.Windows.Forms.GroupBox newGroup;
        private System.Windows.Forms.TextBox newProgramBox;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.Label newErrorLabel;
        private System.Windows.Forms.ComboBox newLanguageCombo;
        private System.Windows.Forms.Label languageLabel;
        private System.Windows.Forms.Label pouTypeLabel;
        private System.Windows.Forms.GroupBox importGroup;
        private System.Windows.Forms.Label importInfo1Label;
        private System.Windows.Forms.Label importInfo2Label;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.TextBox importPathBox;
        private System.Windows.Forms.Label filepathLabel;
        private System.Windows.Forms.Label importErrorLabel;
        private System.Windows.Forms.ComboBox importLanguageCombo;
        private System.Windows.Forms.Label importLanguageLabel;
 
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
 
        /// <summary>
        /// Maps a language combo index to a language number; both combos list their items in this
        /// order. For example, index 3 ("Ladder Diagram") maps to 4, and index 0 ("Flow Chart")
        /// maps to 7.
        /// </summary>
        public static int[] LANGCOMBO = new int[] { 7, 5, 3, 4, 1, 2 };
 
        /// <summary>
        /// Set by KeyDown and read by the KeyPress that follows. It starts false, and a lone Shift
        /// press leaves it holding the result of the previous key.
        /// </summary>
        private bool _goodNewKey = false;
 
        /// <summary>
        /// Static, so the last browsed folder is shared by every instance of this dialog. The
        /// constructor seeds it only while it is still null.
        /// </summary>
        protected static string _startDirectory = null;
 
        /// <summary>
        /// Within this form, only browseButton_Click sets this. A path typed by hand keeps the
        /// earlier type (0 at first), and 0 keeps OK disabled for an import.
        /// </summary>
        protected int _pouType;
        #endregion
 
        #region Constructors
        /// <summary>
        /// InitializeComponent must run before NewLanguage and SetButtonEnabling, because both use
        /// the controls. newRadio starts checked, so the first check validates the empty name: OK
        /// stays disabled and no message shows.
        /// </summary>
        public IsaGrafNewProgramForm(IsaGrafPouCollection progs) {
            Programs = progs;
            if (_startDirectory == null)
                // Default to path of databases
                _startDirectory = Programs.GetPathToStfFiles();
            InitializeComponent();
            Icon =
                System.Drawing.Icon.ExtractAssociatedIcon(
                    System.Windows.Forms.Application.ExecutablePath);
            // Selects index 3 ("Ladder Diagram") as the default language.
            NewLanguage = IsaGrafPouBase.LDLANG;
            SetButtonEnabling();
        }
        #endregion
 
        #region Property Interface
        /// <summary>
        /// FindLanguage's result goes through here. A number not in LANGCOMBO blanks the combo, and
        /// a blank combo fails languageGood.
        /// </summary>
        public int ImportLanguage {
            get { return GetLanguageNumber(importLanguageCombo); }
            set { SetLanguageNumber(importLanguageCombo, value); }
        }
        /// <summary>
        /// CheckImportPath uses this file name, not the path, to look for duplicates.
        /// </summary>
        public string ImportName {
            get {
                String s = "";
                // Returns an empty string when no path has been given.
                if ((ImportPath != null) && (ImportPath.Length > 0))
                    s = FileUtil.GetNameFromPath(ImportPath);
                return s;
            }
        }
        public string ImportPath {
            get { return importPathBox.Text; }
            set { importPathBox.Text = value; }
        }
 
 
 
        /// <summary>
        /// SetImportButtonEnabling reads this only when the POU type is not PROGRAM.
        /// </summary>
        public bool IsDatabaseAvailable {
            get { return IsaGrafPouBase.GetDatabasePath(ImportPath) != null; }
        }
 
        public int NewLanguage {
            get { return GetLanguageNumber(newLanguageCombo); }
            set {
                // Any negative value falls back to language 4.
                if (value < 0)
                    value = IsaGrafPouBase.LDLANG;
                SetLanguageNumber(newLanguageCombo, value);
            }
        }
 
        /// <summary>
        /// newRadio and importRadio share a parent, so false here means the import radio is
        /// checked.
        /// </summary>
        public bool NewSelected {
            get { return newRadio.Checked; }
        }
 
        public int PouType {
            get { return _pouType; }
            // The raw value is kept even when out of range, so the enabling checks see it as set.
            // Only the label falls back to POUNAMES[0].
            set {
                _pouType = value;
                if ((_pouType >= 0) && (_pouType < IsaGrafPouBase.POUNAMES.Length))
                    pouTypeLabel.Text = IsaGrafPouBase.POUNAMES[_pouType];
                else
                    pouTypeLabel.Text = IsaGrafPouBase.POUNAMES[0];
            }
        }
        public String ProgramName {
            get { return newProgramBox.Text; }
            set { newProgramBox.Text = value; }
        }
        #endregion
 
        #region Public Methods
        /// <summary>
        /// Checks run in order and stop at the first failure, so only one message shows at a time.
        /// </summary>
        public bool CheckImportPath() {
            // An empty path fails silently, so no error shows before the user has typed anything.
            if (ImportPath.Length == 0) {
                importErrorLabel.Text = "";
                return false;
            }
            // The extension test ignores case, so ".stf" is accepted as well.
            if (!ImportPath.EndsWith(".STF", true, null)) {
                importErrorLabel.Text = @"Not an "".STF"" program file";
                return false;
            }
            if (!File.Exists(ImportPath)) {
                importErrorLabel.Text = @"File Does not Exist";
                return false;
            }
            // Duplicates are judged by the file's name, not its full path.
            if (Programs.Find(ImportName) != null) {
                importErrorLabel.Text = "Program of same name already exists";
                return false;
            }
            importErrorLabel.Text = "";
            return true;
        }
 
        /// <summary>
        /// An empty name fails without a message, as on the import side.
        /// </summary>
        public bool CheckProgramName() {
            // Both an empty box and a duplicate leave OK disabled through SetNewButtonEnabling;
            // only the duplicate shows a message.
            if (ProgramName.Length == 0) {
                newErrorLabel.Text = "";
                return false;
            }
            // A name already in Programs is refused, so two programs with the same name can't come
            // from this dialog.
            if ((Programs.Find(ProgramName)) != null) {
                newErrorLabel.Text = "Program of same name already exists";
                return false;
            }
            newErrorLabel.Text = "";
            return true;
        }
 
        /// <summary>
        /// For example, index 3 gives LANGCOMBO[3] = 4, and index 5 gives 2.
        /// </summary>
        public int GetLanguageNumber(ComboBox box) {
            // Returns 0 when nothing is selected. 0 is not in LANGCOMBO, so passing it back to
            // SetLanguageNumber clears the selection.
            int language = 0;
            int selection = box.SelectedIndex;
            if ((selection >= 0) && (selection < LANGCOMBO.Length))
                language = LANGCOMBO[selection];
            return language;
        }
 
        /// <summary>
        /// A new UserGuide window, owned by this form, opens on every call. Both the help button
        /// and F1 lead here.
        /// </summary>
        public void OpenHelp() {
            UserGuide userGuideForm = new UserGuide( this, "User Guide.chm" );
            userGuideForm.Show();
        }
 
        /// <summary>
        /// The mode's check runs before the groups are enabled, so the error label is refreshed
        /// even for the group about to be disabled.
        /// </summary>
        public void SetButtonEnabling() {
            // Only the mode that is selected is validated, so the other mode's error label keeps
            // its last text.
            if (NewSelected) {
                SetNewButtonEnabling();
            } else {
                SetImportButtonEnabling();
            }
            newGroup.Enabled = NewSelected;
            importGroup.Enabled = !NewSelected;
        }
 
        /// <summary>
        /// For example, with a valid path, a language chosen and a type other than PROGRAM, OK is
        /// enabled only if IsDatabaseAvailable finds a database for the path. With PouType equal to
        /// PROGRAM, the database is not consulted.
        /// </summary>
        public void SetImportButtonEnabling() {
            bool pathGood = CheckImportPath();
            bool languageGood = (importLanguageCombo.SelectedIndex >= 0);
            // Type 0 is refused even though PouType shows POUNAMES[0] for it.
            bool pouTypeGood = (PouType > 0);
            // && binds tighter than ||, so POU type 1 needs no database and every other type needs
            // one.
            bool dbAvail =
                (PouType != IsaGrafPouBase.PROGRAM) && IsDatabaseAvailable ||
                 (PouType == IsaGrafPouBase.PROGRAM);
            // okButton returns DialogResult.OK, so this flag is the only gate on accepting an
            // import.
            okButton.Enabled = pathGood && languageGood && pouTypeGood && dbAvail;
            // A bad path leaves the text colour as it was; only a good path resets it to black.
            if (pathGood)
                    importPathBox.ForeColor = Color.Black;
        }
 
        /// <summary>
        /// A linear search over LANGCOMBO. For example, value 7 matches at index 0 and selects
        /// "Flow Chart", while value 6 matches nothing and gives -1.
        /// </summary>
        public void SetLanguageNumber(ComboBox box, int value) {
            int i = -1;
            for (int j = 0; j < LANGCOMBO.Length; j++)
                if (LANGCOMBO[j] == value) {
                    i = j;
                    break;
                }
            // An unknown language number leaves the combo blank rather than keeping the old
            // choice.
            if (i >= 0)
                box.SelectedIndex = i;
            else
                box.SelectedIndex = -1;
        }
 
        /// <summary>
        /// Only the name is checked here. If NewLanguage was set to a number not in LANGCOMBO, the
        /// combo is blank and OK can still be enabled.
        /// </summary>
        public void SetNewButtonEnabling() {
            bool nameGood = CheckProgramName();
            if (nameGood) {
                newProgramBox.ForeColor = Color.Black;
                okButton.Enabled = true;
            } else
                okButton.Enabled = false;
        }
        #endregion
 
        #region Event Handlers
        private void IsaGrafNewProgramForm_HelpButtonClicked(object sender, CancelEventArgs e) {
            OpenHelp();
        }
        private void IsaGrafNewProgramForm_HelpRequested(object sender, HelpEventArgs hlpevent) {
            OpenHelp();
        }
        /// <summary>
        /// The radio switches to import even if the dialog is cancelled. In that case the path,
        /// language and type keep their earlier values.
        /// </summary>
        private void browseButton_Click(object sender, System.EventArgs e) {
            // The import radio is checked first so SetButtonEnabling validates the import side.
            importRadio.Checked = true;
            openDialog.InitialDirectory = _startDirectory;
            DialogResult dr = openDialog.ShowDialog();
            if (dr == DialogResult.OK) {
                String path = openDialog.FileName;
                ImportPath = path;
                // Storing the file's parent folder makes the next Browse, in this or any later
                // instance, open there.
                _startDirectory = FileUtil.GetParent(path);
                // Language and POU type are detected from the chosen file and overwrite any
                // earlier choice.
                ImportLanguage = IsaGrafPouBase.FindLanguage(path);
                PouType = IsaGrafPouBase.FindRefPOUType(path);
            }
            SetButtonEnabling();
        }
        /// <summary>
        /// Despite its name, this handler is wired to the path box's Click and the import combo's
        /// SelectionChangeCommitted, not to an Enter event. Clicking into the import area therefore
        /// selects import mode.
        /// </summary>
        private void importControl_Enter(object sender, EventArgs e) {
            importRadio.Checked = true;
            SetButtonEnabling();
        }
        /// <summary>
        /// KeyUp runs after the box's text has changed, so the check sees the new path.
        /// </summary>
        private void importPathBox_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
            SetButtonEnabling();
        }
        private void importRadio_CheckedChanged(object sender, System.EventArgs e) {
            SetButtonEnabling();
        }
        /// <summary>
        /// Wired to Click on the name box and the new-language combo, so clicking either one
        /// selects new mode.
        /// </summary>
        private void newControl_Enter(object sender, EventArgs e) {
            newRadio.Checked = true;
            SetButtonEnabling();
        }
        /// <summary>
        /// For example, "a" gives KeyCode A, so letterKey is true and the character is typed.
        /// Shift+1 fails numberKey because Modifiers is Shift, so its "!" is swallowed. Space
        /// matches none of the tests and is swallowed.
        /// </summary>
        private void newProgramBox_KeyDown(object sender, KeyEventArgs e) {
            // KeyDown decides whether the following KeyPress is swallowed; the result is carried
            // in _goodNewKey.
            bool letterKey = (e.KeyCode >= Keys.A) && (e.KeyCode <= Keys.Z);
            // Digits pass only with no modifier held, so Shift+digit is refused; letters pass with
            // any modifier.
            bool numberKey =
                (e.KeyCode >= Keys.D0) && (e.KeyCode <= Keys.D9) && (e.Modifiers == Keys.None);
            bool deleteKey = (e.KeyCode == Keys.Back) || (e.KeyCode == Keys.Delete);
            // The key with value 189 is let through whatever modifiers are held.
            bool underlineKey = e.KeyValue == 189;
            // Skipping ShiftKey keeps the flag from the earlier key rather than recomputing it for
            // Shift itself.
            if (e.KeyCode != Keys.ShiftKey) // Ignore shift key as it halts next KeyPress message
                _goodNewKey = letterKey || numberKey || deleteKey || underlineKey;
        }
        /// <summary>
        /// Setting Handled stops the character from reaching the text box. Back and Delete are also
        /// let through by KeyDown.
        /// </summary>
        private void newProgramBox_KeyPress(object sender, KeyPressEventArgs e) {
            if (!_goodNewKey)
                e.Handled = true;
        }
        /// <summary>
        /// Runs after each key is released, so the duplicate-name check and OK reflect the text as
        /// it now stands.
        /// </summary>
        private void newProgramBox_KeyUp(object sender, KeyEventArgs e) {
            SetButtonEnabling();
        }
        /// <summary>
        /// CheckedChanged fires on both radios when the selection moves, so SetButtonEnabling runs
        /// twice with the same final state.
        /// </summary>
        private void newRadio_CheckedChanged(object sender, System.EventArgs e) {
            SetButtonEnabling();
        }
        #endregion
 
        #region Protected Methods
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds only the designer's container, which is null unless the designer
            // adds components to it. The controls themselves are disposed by base.Dispose.
            if (disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        protected void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IsaGrafNewProgramForm));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.GeneralTab = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.importRadio = new System.Windows.Forms.RadioButton();
            this.newRadio = new System.Windows.Forms.RadioButton();
            this.importGroup = new System.Windows.Forms.GroupBox();
            this.importInfo2Label = new System.Windows.Forms.Label();
            this.browseButton = new System.Windows.Forms.Button();
            this.importInfo1Label = new System.Windows.Forms.Label();
            this.importPathBox = new System.Windows.Forms.TextBox();
            this.filepathLabel = new System.Windows.Forms.Label();
            this.importErrorLabel = new System.Windows.Forms.Label();
            this.importLanguageCombo = new System.Windows.Forms.ComboBox();
            this.importLanguageLabel = new System.Windows.Forms.Label();
            this.newGroup = new System.Windows.Forms.GroupBox();
            this.newProgramBox = new System.Windows.Forms.TextBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.newErrorLabel = new System.Windows.Forms.Label();
            this.newLanguageCombo = new System.Windows.Forms.ComboBox();
            this.languageLabel = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.openDialog = new System.Windows.Forms.OpenFileDialog();
            this.label2 = new System.Windows.Forms.Label();
            this.pouTypeLabel = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.GeneralTab.SuspendLayout();
            this.importGroup.SuspendLayout();
            this.newGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(323, 424);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 13;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Enabled = false;
            this.okButton.Location = new System.Drawing.Point(242, 424);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 12;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.GeneralTab);
            this.tabControl1.Location = new System.Drawing.Point(10, 10);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(396, 410);
            this.tabControl1.TabIndex = 11;
            // 
            // GeneralTab
            // 
            this.GeneralTab.Controls.Add(this.label1);
            this.GeneralTab.Controls.Add(this.importRadio);
            this.GeneralTab.Controls.Add(this.newRadio);
            this.GeneralTab.Controls.Add(this.importGroup);
            this.GeneralTab.Controls.Add(this.newGroup);
            this.GeneralTab.Controls.Add(this.label7);
            this.GeneralTab.Controls.Add(this.label6);
            this.GeneralTab.Location = new System.Drawing.Point(4, 22);
            this.GeneralTab.Name = "GeneralTab";
            this.GeneralTab.Padding = new System.Windows.Forms.Padding(3);
            this.GeneralTab.Size = new System.Drawing.Size(388, 384);
            this.GeneralTab.TabIndex = 0;
            this.GeneralTab.Text = "General";
            this.GeneralTab.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(9, 36);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(349, 31);
            this.label1.TabIndex = 42;
            this.label1.Text = "Enter parameters about the program to be created within or imported into ISaGRAF " +
                "resource on the current RTU.";
            // 
            // importRadio
            // 
            this.importRadio.AutoSize = true;
            this.importRadio.Location = new System.Drawing.Point(20, 209);
            this.importRadio.Name = "importRadio";
            this.importRadio.Size = new System.Drawing.Size(215, 17);
            this.importRadio.TabIndex = 41;
            this.importRadio.Text = "Import existing program or function block";
            this.importRadio.UseVisualStyleBackColor = true;
            this.importRadio.CheckedChanged += new System.EventHandler(this.importRadio_CheckedChanged);
            // 
            // newRadio
            // 
            this.newRadio.AutoSize = true;
            this.newRadio.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.newRadio.Checked = true;
            this.newRadio.Location = new System.Drawing.Point(20, 84);
            this.newRadio.Name = "newRadio";
            this.newRadio.Size = new System.Drawing.Size(120, 17);
            this.newRadio.TabIndex = 40;
            this.newRadio.TabStop = true;
            this.newRadio.Text = "Create new program";
            this.newRadio.UseVisualStyleBackColor = true;
            this.newRadio.CheckedChanged += new System.EventHandler(this.newRadio_CheckedChanged);
            // 
            // importGroup
            // 
            this.importGroup.Controls.Add(this.pouTypeLabel);
            this.importGroup.Controls.Add(this.label2);
            this.importGroup.Controls.Add(this.importInfo2Label);
            this.importGroup.Controls.Add(this.browseButton);
            this.importGroup.Controls.Add(this.importInfo1Label);
            this.importGroup.Controls.Add(this.importPathBox);
            this.importGroup.Controls.Add(this.filepathLabel);
            this.importGroup.Controls.Add(this.importErrorLabel);
            this.importGroup.Controls.Add(this.importLanguageCombo);
            this.importGroup.Controls.Add(this.importLanguageLabel);
            this.importGroup.Location = new System.Drawing.Point(9, 210);
            this.importGroup.Name = "importGroup";
            this.importGroup.Size = new System.Drawing.Size(360, 157);
            this.importGroup.TabIndex = 39;
            this.importGroup.TabStop = false;
            this.importGroup.Text = "    Import";
            // 
            // importInfo2Label
            // 
            this.importInfo2Label.AutoSize = true;
            this.importInfo2Label.Location = new System.Drawing.Point(76, 33);
            this.importInfo2Label.Name = "importInfo2Label";
            this.importInfo2Label.Size = new System.Drawing.Size(173, 13);
            this.importInfo2Label.TabIndex = 45;
            this.importInfo2Label.Text = "Then select the program Language";
            // 
            // browseButton
            // 
            this.browseButton.Location = new System.Drawing.Point(274, 66);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.TabIndex = 44;
            this.browseButton.Text = "Browse...";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // importInfo1Label
            // 
            this.importInfo1Label.AutoSize = true;
            this.importInfo1Label.Location = new System.Drawing.Point(76, 20);
            this.importInfo1Label.Name = "importInfo1Label";
            this.importInfo1Label.Size = new System.Drawing.Size(145, 13);
            this.importInfo1Label.TabIndex = 43;
            this.importInfo1Label.Text = "Select an existing  \".STF\" file";
            // 
            // importPathBox
            // 
            this.importPathBox.Location = new System.Drawing.Point(79, 68);
            this.importPathBox.MaxLength = 32;
            this.importPathBox.Name = "importPathBox";
            this.importPathBox.Size = new System.Drawing.Size(190, 20);
            this.importPathBox.TabIndex = 39;
            this.importPathBox.Click += new System.EventHandler(this.importControl_Enter);
            this.importPathBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.importPathBox_KeyUp);
            // 
            // filepathLabel
            // 
            this.filepathLabel.AutoSize = true;
            this.filepathLabel.Location = new System.Drawing.Point(18, 71);
            this.filepathLabel.Name = "filepathLabel";
            this.filepathLabel.Size = new System.Drawing.Size(48, 13);
            this.filepathLabel.TabIndex = 40;
            this.filepathLabel.Text = "File Path";
            // 
            // importErrorLabel
            // 
            this.importErrorLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.importErrorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.importErrorLabel.ForeColor = System.Drawing.Color.Red;
            this.importErrorLabel.Location = new System.Drawing.Point(62, 62);
            this.importErrorLabel.Name = "importErrorLabel";
            this.importErrorLabel.Size = new System.Drawing.Size(267, 15);
            this.importErrorLabel.TabIndex = 38;
            this.importErrorLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // importLanguageCombo
            // 
            this.importLanguageCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.importLanguageCombo.FormattingEnabled = true;
            this.importLanguageCombo.Items.AddRange(new object[] {
            "Flow Chart",
            "Functional Block Diagram",
            "Instruction List",
            "Ladder Diagram",
            "Sequential Function Chart",
            "Structured Text"});
            this.importLanguageCombo.Location = new System.Drawing.Point(79, 94);
            this.importLanguageCombo.Name = "importLanguageCombo";
            this.importLanguageCombo.Size = new System.Drawing.Size(264, 21);
            this.importLanguageCombo.TabIndex = 41;
            this.importLanguageCombo.SelectionChangeCommitted += new System.EventHandler(this.importControl_Enter);
            // 
            // importLanguageLabel
            // 
            this.importLanguageLabel.AutoSize = true;
            this.importLanguageLabel.Location = new System.Drawing.Point(18, 97);
            this.importLanguageLabel.Name = "importLanguageLabel";
            this.importLanguageLabel.Size = new System.Drawing.Size(55, 13);
            this.importLanguageLabel.TabIndex = 42;
            this.importLanguageLabel.Text = "Language";
            // 
            // newGroup
            // 
            this.newGroup.Controls.Add(this.newProgramBox);
            this.newGroup.Controls.Add(this.nameLabel);
            this.newGroup.Controls.Add(this.newErrorLabel);
            this.newGroup.Controls.Add(this.newLanguageCombo);
            this.newGroup.Controls.Add(this.languageLabel);
            this.newGroup.Location = new System.Drawing.Point(9, 85);
            this.newGroup.Name = "newGroup";
            this.newGroup.Size = new System.Drawing.Size(360, 114);
            this.newGroup.TabIndex = 38;
            this.newGroup.TabStop = false;
            this.newGroup.Text = "    New";
            // 
            // newProgramBox
            // 
            this.newProgramBox.Location = new System.Drawing.Point(79, 38);
            this.newProgramBox.MaxLength = 32;
            this.newProgramBox.Name = "newProgramBox";
            this.newProgramBox.Size = new System.Drawing.Size(264, 20);
            this.newProgramBox.TabIndex = 34;
            this.newProgramBox.Click += new System.EventHandler(this.newControl_Enter);
            this.newProgramBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.newProgramBox_KeyDown);
            this.newProgramBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.newProgramBox_KeyUp);
            this.newProgramBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.newProgramBox_KeyPress);
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(18, 41);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(35, 13);
            this.nameLabel.TabIndex = 35;
            this.nameLabel.Text = "Name";
            // 
            // newErrorLabel
            // 
            this.newErrorLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.newErrorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.newErrorLabel.ForeColor = System.Drawing.Color.Red;
            this.newErrorLabel.Location = new System.Drawing.Point(76, 88);
            this.newErrorLabel.Name = "newErrorLabel";
            this.newErrorLabel.Size = new System.Drawing.Size(267, 15);
            this.newErrorLabel.TabIndex = 9;
            this.newErrorLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // newLanguageCombo
            // 
            this.newLanguageCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.newLanguageCombo.FormattingEnabled = true;
            this.newLanguageCombo.Items.AddRange(new object[] {
            "Flow Chart",
            "Functional Block Diagram",
            "Instruction List",
            "Ladder Diagram",
            "Sequential Function Chart",
            "Structured Text"});
            this.newLanguageCombo.Location = new System.Drawing.Point(79, 64);
            this.newLanguageCombo.Name = "newLanguageCombo";
            this.newLanguageCombo.Size = new System.Drawing.Size(264, 21);
            this.newLanguageCombo.TabIndex = 36;
            this.newLanguageCombo.Click += new System.EventHandler(this.newControl_Enter);
            // 
            // languageLabel
            // 
            this.languageLabel.AutoSize = true;
            this.languageLabel.Location = new System.Drawing.Point(18, 67);
            this.languageLabel.Name = "languageLabel";
            this.languageLabel.Size = new System.Drawing.Size(55, 13);
            this.languageLabel.TabIndex = 37;
            this.languageLabel.Text = "Language";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label7.Location = new System.Drawing.Point(10, 10);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(102, 13);
            this.label7.TabIndex = 21;
            this.label7.Text = "Program Parameters";
            // 
            // label6
            // 
            this.label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label6.Location = new System.Drawing.Point(85, 16);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(290, 2);
            this.label6.TabIndex = 20;
            // 
            // openDialog
            // 
            this.openDialog.Filter = "Program Files|*.STF";
            this.openDialog.Title = "Locate .STF Program file";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(18, 124);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 13);
            this.label2.TabIndex = 46;
            this.label2.Text = "POU Type";
            // 
            // pouTypeLabel
            // 
            this.pouTypeLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pouTypeLabel.Location = new System.Drawing.Point(79, 120);
            this.pouTypeLabel.Name = "pouTypeLabel";
            this.pouTypeLabel.Size = new System.Drawing.Size(264, 21);
            this.pouTypeLabel.TabIndex = 47;
            this.pouTypeLabel.Text = "Unknown";
            this.pouTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // IsaGrafNewProgramForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(412, 456);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.tabControl1);
            this.HelpButton = false;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IsaGrafNewProgramForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "New Program";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.IsaGrafNewProgramForm_HelpButtonClicked);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.IsaGrafNewProgramForm_HelpRequested);
            this.tabControl1.ResumeLayout(false);
            this.GeneralTab.ResumeLayout(false);
            this.GeneralTab.PerformLayout();
            this.importGroup.ResumeLayout(false);
            this.importGroup.PerformLayout();
            this.newGroup.ResumeLayout(false);
            this.newGroup.PerformLayout();
            this.ResumeLayout(false);
 
        }
        #endregion
        #endregion
 
    }
}
