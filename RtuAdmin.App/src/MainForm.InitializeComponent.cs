/*
 * Builds the main window's whole interface in one pass: the menu bar, a large-icon toolbar, a
 * split view whose left pane holds the tree, a mode title and five mode buttons, and a bottom
 * status strip, all wired to handler methods on this partial class. Layout is suspended on every
 * container before any child is configured and resumed only after all controls are added, so
 * positions are computed once. Several menu entries and toolbar items share one handler, such as
 * New Project in both places, so a change to that handler affects both. The form adds the split
 * view, toolbar, status strip and menu bar, in that order, as its child controls.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Properties;

namespace RtuAdmin.App
{
    public partial class MainForm
    {
        /// <summary>
        ///     Initializes the component.
        /// </summary>
        protected void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof (MainForm));
            menuStrip1 = new MenuStrip();
            fileToolStripMenuItem = new ToolStripMenuItem();
            newMenuItem = new ToolStripMenuItem();
            newProjectMenuItem = new ToolStripMenuItem();
            newGroupMenuItem = new ToolStripMenuItem();
            newRtuMenuItem = new ToolStripMenuItem();
            newModuleMenuItem = new ToolStripMenuItem();
            newVariableMenuItem = new ToolStripMenuItem();
            fTAToolStripMenuItem = new ToolStripMenuItem();

            newUserToolStripMenuItem = new ToolStripMenuItem();
            newRoleToolStripMenuItem = new ToolStripMenuItem();

            openMenuItem = new ToolStripMenuItem();
            closeMenuItem = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            saveMenuItem = new ToolStripMenuItem();
            saveAsMenuItem = new ToolStripMenuItem();
            toolStripSeparator7 = new ToolStripSeparator();
            exportMenuItem = new ToolStripMenuItem();
            toFileMenuItem = new ToolStripMenuItem();
            toEmailMenuItem = new ToolStripMenuItem();
            toExcelMenuItem = new ToolStripMenuItem();
            importMenuItem = new ToolStripMenuItem();
            fromExcelMenuItem = new ToolStripMenuItem();
            toolStripSeparator20 = new ToolStripSeparator();
            recentProjectsMenuItem = new ToolStripMenuItem();
            toolStripSeparator13 = new ToolStripSeparator();
            exitMenuItem = new ToolStripMenuItem();
            editToolStripMenuItem = new ToolStripMenuItem();
            cutMenuItem = new ToolStripMenuItem();
            copyMenuItem = new ToolStripMenuItem();
            pasteMenuItem = new ToolStripMenuItem();
            toolStripSeparator15 = new ToolStripSeparator();
            renameMenuItem = new ToolStripMenuItem();
            deleteMenuItem = new ToolStripMenuItem();
            redundancySeparator = new ToolStripSeparator();
            switchMenuItem = new ToolStripMenuItem();
            mirrorMenuItem = new ToolStripMenuItem();
            toolStripSeparator17 = new ToolStripSeparator();
            propertiesMenuItem = new ToolStripMenuItem();
            propertiesMenuItem2 = new ToolStripMenuItem();
            toolsMenuItem = new ToolStripMenuItem();
            connectionMenuItem = new ToolStripMenuItem();
            discoveryMenuItem = new ToolStripMenuItem();
            toolStripSeparator6 = new ToolStripSeparator();
            isagraphMenuItem = new ToolStripMenuItem();
            buildMenuItem = new ToolStripMenuItem();
            buildAndExportToolStripMenuItem = new ToolStripMenuItem();
            downloadMenuItem = new ToolStripMenuItem();
            configDownloadMenuItem = new ToolStripMenuItem();
            logicDownloadMenuItem = new ToolStripMenuItem();
            configLogicDownloadMenuItem = new ToolStripMenuItem();
            configLogicAndProjectMenuItem = new ToolStripMenuItem();
            toolStripSeparator14 = new ToolStripSeparator();
            firmwareDownloadMenuItem = new ToolStripMenuItem();
            uploadMenuItem = new ToolStripMenuItem();
            configurationToolStripMenuItem = new ToolStripMenuItem();
            serviceReportToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator8 = new ToolStripSeparator();
            restartMenuItem = new ToolStripMenuItem();
            toolStripSeparator12 = new ToolStripSeparator();
            advancedMenuItem = new ToolStripMenuItem();
            downloadMC30FirmwareToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator4 = new ToolStripSeparator();
            statusMenuItem = new ToolStripMenuItem();

            toggleDevMenuItem = new ToolStripMenuItem();
            toggleMaintenanceMenuItem = new ToolStripMenuItem();

            helpStripMenuItem = new ToolStripMenuItem();
            contentsMenuItem = new ToolStripMenuItem();
            showLogFilesToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator16 = new ToolStripSeparator();
            aboutMenuItem = new ToolStripMenuItem();
            toolStrip1 = new ToolStrip();
            newToolbarButton = new ToolStripDropDownButton();
            projectToolbarItem = new ToolStripMenuItem();
            groupToolbarItem = new ToolStripMenuItem();
            rtuToolbarItem = new ToolStripMenuItem();
            moduleToolbarItem = new ToolStripMenuItem();
            newVariablesToolbarItem = new ToolStripMenuItem();
            addFTAToolBarItem = new ToolStripMenuItem();
            openToolbarButton = new ToolStripButton();
            saveToolbarButton = new ToolStripButton();
            toolStripSeparator5 = new ToolStripSeparator();
            discoveryToolStripButton = new ToolStripButton();
            connectionToolbarButton = new ToolStripButton();
            connectionToolbarSplitButton = new ToolStripSplitButton();
            statusToolbarButton = new ToolStripButton();
            toolStripSeparator10 = new ToolStripSeparator();
            isagrafToolbarButton = new ToolStripButton();
            buildToolbarButton = new ToolStripButton();
            toolStripSeparator3 = new ToolStripSeparator();
            downloadToolbarButton = new ToolStripDropDownButton();
            configDownloadToolbarItem = new ToolStripMenuItem();
            logicDownloadToolbarItem = new ToolStripMenuItem();
            configLogicDownloadToolbarItem = new ToolStripMenuItem();
            configLogicAndProjectToolbarItem = new ToolStripMenuItem();
            toolStripSeparator9 = new ToolStripSeparator();
            firmwareDownloadToolbarItem = new ToolStripMenuItem();
            toolStripSeparator11 = new ToolStripSeparator();
            helpToolbarButton = new ToolStripButton();
            redundancyToolbarButton = new ToolStripButton();
            duplicateToolbarButton = new ToolStripButton();
            mirrortoolStripButton = new ToolStripButton();

            splitContainer1 = new SplitContainer();
            wunderProjects = new WunderButton();
            wunderDictionary = new WunderButton();
            wunderEventLog = new WunderButton();
            wunderCapture = new WunderButton();
            wunderMap = new WunderButton();

            MainFormModeName = new Panel();
            titleLabel = new Label();

            treeView1 = new TreeView();
            treeNodeImageList = new ImageList(components);
            statusBarToolStrip = new ToolStrip();
            TBStatusLabel = new ToolStripLabel();
            onlineLabel = new ToolStripLabel();
            redundStripSeparator = new ToolStripSeparator();
            redundStripLabel = new ToolStripLabel();
            TBStatusSplitter2 = new ToolStripSeparator();
            TBStatusProgress = new ToolStripProgressBar();
            TBStatusSplitter1 = new ToolStripSeparator();
            ProgressBarTimer = new Timer(components);
            errorProvider = new ErrorProvider(components);
            menuStrip1.SuspendLayout();
            toolStrip1.SuspendLayout();
            ((ISupportInitialize) (splitContainer1)).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.SuspendLayout();
            MainFormModeName.SuspendLayout();
            statusBarToolStrip.SuspendLayout();
            ((ISupportInitialize) (errorProvider)).BeginInit();
            SuspendLayout();
            // 
            // menuStrip1
            // 
            menuStrip1.Items.AddRange(new ToolStripItem[]
            {
                fileToolStripMenuItem,
                editToolStripMenuItem,
                toolsMenuItem,
                helpStripMenuItem
            });
            menuStrip1.Location = new System.Drawing.Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new System.Drawing.Size(998, 24);
            menuStrip1.TabIndex = 0;
            menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                newMenuItem,
                openMenuItem,
                closeMenuItem,
                toolStripSeparator2,
                saveMenuItem,
                saveAsMenuItem,
                toolStripSeparator7,
                exportMenuItem,
                importMenuItem,
                toolStripSeparator20,
                recentProjectsMenuItem,
                toolStripSeparator13,
                exitMenuItem
            });
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            fileToolStripMenuItem.Text = "File";
            fileToolStripMenuItem.Click += FileToolStripMenuItemClick;
            // 
            // newMenuItem
            // 
            newMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                newProjectMenuItem,
                newGroupMenuItem,
                newRtuMenuItem,
                newModuleMenuItem,
                newVariableMenuItem,
                fTAToolStripMenuItem,
                newUserToolStripMenuItem,
                newRoleToolStripMenuItem
            });
            newMenuItem.Image = Resources.new16_16;
            newMenuItem.Name = "newMenuItem";
            newMenuItem.ShortcutKeyDisplayString = "";
            newMenuItem.Size = new System.Drawing.Size(155, 22);
            newMenuItem.Text = "&New";
            // 
            // newProjectMenuItem
            // 
            newProjectMenuItem.Image = Resources.project;
            newProjectMenuItem.Name = "newProjectMenuItem";
            newProjectMenuItem.ShortcutKeys = (Keys) (((Keys.P | Keys.Control) | Keys.Alt));
            newProjectMenuItem.Size = new System.Drawing.Size(183, 22);
            newProjectMenuItem.Text = "&Project";
            newProjectMenuItem.Click += ProjectToolStripMenuItemClick;
            // 
            // newGroupMenuItem
            // 
            newGroupMenuItem.Image = Resources.group;
            newGroupMenuItem.Name = "newGroupMenuItem";
            newGroupMenuItem.ShortcutKeys = (Keys) (((Keys.G | Keys.Control) | Keys.Alt));
            newGroupMenuItem.Size = new System.Drawing.Size(183, 22);
            newGroupMenuItem.Text = "&Group";
            newGroupMenuItem.Click += GroupMenuItemClick;
            // 
            // newRtuMenuItem
            // 
            newRtuMenuItem.Image = Resources.rack;
            newRtuMenuItem.Name = "newRtuMenuItem";
            newRtuMenuItem.ShortcutKeys = (Keys) (((Keys.R | Keys.Control) | Keys.Alt));
            newRtuMenuItem.Size = new System.Drawing.Size(183, 22);
            newRtuMenuItem.Text = "&RTU";
            newRtuMenuItem.Click += RtuToolStripMenuItemClick;
            // 
            // newModuleMenuItem
            // 
            newModuleMenuItem.Image = Resources.cp30;
            newModuleMenuItem.Name = "newModuleMenuItem";
            newModuleMenuItem.ShortcutKeys = (Keys) (((Keys.M | Keys.Control) | Keys.Alt));
            newModuleMenuItem.Size = new System.Drawing.Size(183, 22);
            newModuleMenuItem.Text = "&Module";
            newModuleMenuItem.Click += ModuleToolStripMenuItemClick;
            // 
            // newVariableMenuItem
            // 
            newVariableMenuItem.Image = Resources.dictionary;
            newVariableMenuItem.Name = "newVariableMenuItem";
            newVariableMenuItem.ShortcutKeys = (Keys) (((Keys.V | Keys.Control) | Keys.Alt));
            newVariableMenuItem.Size = new System.Drawing.Size(183, 22);
            newVariableMenuItem.Text = "Variable";
            newVariableMenuItem.Click += NewVariableMenuItemClick;
            // 
            // fTAToolStripMenuItem
            // 
            fTAToolStripMenuItem.Name = "fTAToolStripMenuItem";
            fTAToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            fTAToolStripMenuItem.Text = "FTA server";
            fTAToolStripMenuItem.Visible = false;
            // 
            // newUserToolStripMenuItem
            // 
            newUserToolStripMenuItem.Image = Resources.person_32x321;
            newUserToolStripMenuItem.Name = "newUserToolStripMenuItem";
            newUserToolStripMenuItem.ShortcutKeys = (Keys) (((Keys.U | Keys.Control) | Keys.Alt));
            newUserToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            newUserToolStripMenuItem.Text = "User";

            // 
            // newRoleToolStripMenuItem
            // 
            newRoleToolStripMenuItem.Name = "newRoleToolStripMenuItem";
            newRoleToolStripMenuItem.ShortcutKeys = (Keys) (((Keys.R | Keys.Control) | Keys.Alt));
            newRoleToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            newRoleToolStripMenuItem.Text = "Role";

            // 
            // openMenuItem
            // 
            openMenuItem.Image = Resources.open16_16;
            openMenuItem.Name = "openMenuItem";
            openMenuItem.ShortcutKeys = (Keys) ((Keys.O | Keys.Control));
            openMenuItem.Size = new System.Drawing.Size(155, 22);
            openMenuItem.Text = "&Open...";
            openMenuItem.Click += OpenToolStripMenuItemClick;
            // 
            // closeMenuItem
            // 
            closeMenuItem.Name = "closeMenuItem";
            closeMenuItem.ShortcutKeys = (Keys) ((Keys.F4 | Keys.Control));
            closeMenuItem.ShowShortcutKeys = false;
            closeMenuItem.Size = new System.Drawing.Size(155, 22);
            closeMenuItem.Text = "&Close";
            closeMenuItem.Click += CloseToolStripMenuItemClick;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(152, 6);
            // 
            // saveMenuItem
            // 
            saveMenuItem.Image = Resources.save16_16;
            saveMenuItem.Name = "saveMenuItem";
            saveMenuItem.ShortcutKeyDisplayString = "";
            saveMenuItem.ShortcutKeys = (Keys) ((Keys.S | Keys.Control));
            saveMenuItem.Size = new System.Drawing.Size(155, 22);
            saveMenuItem.Text = "&Save";
            saveMenuItem.Click += SaveToolStripMenuItemClick;
            // 
            // saveAsMenuItem
            // 
            saveAsMenuItem.Name = "saveAsMenuItem";
            saveAsMenuItem.Size = new System.Drawing.Size(155, 22);
            saveAsMenuItem.Text = "Save &As...";
            saveAsMenuItem.Click += SaveAsToolStripMenuItemClick;
            // 
            // toolStripSeparator7
            // 
            toolStripSeparator7.Name = "toolStripSeparator7";
            toolStripSeparator7.Size = new System.Drawing.Size(152, 6);
            // 
            // exportMenuItem
            // 
            exportMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                toFileMenuItem,
                toEmailMenuItem,
                toExcelMenuItem
            });
            exportMenuItem.Name = "exportMenuItem";
            exportMenuItem.Size = new System.Drawing.Size(155, 22);
            exportMenuItem.Text = "&Export";
            // 
            // toFileMenuItem
            // 
            toFileMenuItem.Name = "toFileMenuItem";
            toFileMenuItem.Size = new System.Drawing.Size(152, 22);
            toFileMenuItem.Text = "To File...";
            toFileMenuItem.Click += ToFileMenuItemClick;
            // 
            // toEmailMenuItem
            // 
            toEmailMenuItem.Name = "toEmailMenuItem";
            toEmailMenuItem.Size = new System.Drawing.Size(152, 22);
            toEmailMenuItem.Text = "To Email...";
            toEmailMenuItem.Click += ToEmailMenuItemClick;
            // 
            // toExcelMenuItem
            // 
            toExcelMenuItem.Name = "toExcelMenuItem";
            toExcelMenuItem.Size = new System.Drawing.Size(152, 22);
            toExcelMenuItem.Text = "To Excel...";
            toExcelMenuItem.Click += ToExcelToolStripMenuItemClick;
            // 
            // importMenuItem
            // 
            importMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                fromExcelMenuItem
            });
            importMenuItem.Name = "importMenuItem";
            importMenuItem.Size = new System.Drawing.Size(155, 22);
            importMenuItem.Text = "&Import";
            // 
            // fromExcelMenuItem
            // 
            fromExcelMenuItem.Name = "fromExcelMenuItem";
            fromExcelMenuItem.Size = new System.Drawing.Size(140, 22);
            fromExcelMenuItem.Text = "From Excel...";
            fromExcelMenuItem.Click += FromExcelToolStripMenuItemClick;
            // 
            // toolStripSeparator20
            // 
            toolStripSeparator20.Name = "toolStripSeparator20";
            toolStripSeparator20.Size = new System.Drawing.Size(152, 6);
            // 
            // recentProjectsMenuItem
            // 
            recentProjectsMenuItem.Name = "recentProjectsMenuItem";
            recentProjectsMenuItem.Size = new System.Drawing.Size(155, 22);
            recentProjectsMenuItem.Text = "&Recent Projects";
            // 
            // toolStripSeparator13
            // 
            toolStripSeparator13.Name = "toolStripSeparator13";
            toolStripSeparator13.Size = new System.Drawing.Size(152, 6);
            // 
            // exitMenuItem
            // 
            exitMenuItem.Name = "exitMenuItem";
            exitMenuItem.ShortcutKeys = (Keys) ((Keys.F4 | Keys.Alt));
            exitMenuItem.ShowShortcutKeys = false;
            exitMenuItem.Size = new System.Drawing.Size(155, 22);
            exitMenuItem.Text = "E&xit";
            exitMenuItem.Click += ExitToolStripMenuItemClick;
            // 
            // editToolStripMenuItem
            // 
            editToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                cutMenuItem,
                copyMenuItem,
                pasteMenuItem,
                toolStripSeparator15,
                renameMenuItem,
                deleteMenuItem,
                redundancySeparator,
                switchMenuItem,
                mirrorMenuItem,
                toolStripSeparator17,
                propertiesMenuItem,
                propertiesMenuItem2
            });
            editToolStripMenuItem.Name = "editToolStripMenuItem";
            editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            editToolStripMenuItem.Text = "Edit";
            editToolStripMenuItem.Click += EditToolStripMenuItemClick;
            // 
            // cutMenuItem
            // 
            cutMenuItem.Name = "cutMenuItem";
            cutMenuItem.ShortcutKeyDisplayString = "Ctrl+X";
            cutMenuItem.Size = new System.Drawing.Size(198, 22);
            cutMenuItem.Text = "Cut";
            cutMenuItem.Click += OnCutMenuItemClicked;
            // 
            // copyMenuItem
            // 
            copyMenuItem.Name = "copyMenuItem";
            copyMenuItem.ShortcutKeyDisplayString = "Ctrl+C";
            copyMenuItem.Size = new System.Drawing.Size(198, 22);
            copyMenuItem.Text = "Copy";
            copyMenuItem.Click += CopyMenuItemClick;
            // 
            // pasteMenuItem
            // 
            pasteMenuItem.Name = "pasteMenuItem";
            pasteMenuItem.ShortcutKeyDisplayString = "Ctrl+V";
            pasteMenuItem.Size = new System.Drawing.Size(198, 22);
            pasteMenuItem.Text = "Paste";
            pasteMenuItem.Click += PasteMenuItemClick;
            // 
            // toolStripSeparator15
            // 
            toolStripSeparator15.Name = "toolStripSeparator15";
            toolStripSeparator15.Size = new System.Drawing.Size(195, 6);
            // 
            // renameMenuItem
            // 
            renameMenuItem.Name = "renameMenuItem";
            renameMenuItem.ShortcutKeys = Keys.F2;
            renameMenuItem.Size = new System.Drawing.Size(198, 22);
            renameMenuItem.Text = "Rename...";
            renameMenuItem.Click += RenameEditMenuItemClick;
            // 
            // deleteMenuItem
            // 
            deleteMenuItem.Image = Resources.del;
            deleteMenuItem.Name = "deleteMenuItem";
            deleteMenuItem.ShortcutKeyDisplayString = "Del";
            deleteMenuItem.Size = new System.Drawing.Size(198, 22);
            deleteMenuItem.Text = "Delete";
            deleteMenuItem.Click += DeleteMenuItemClick;
            // 
            // redundancySeparator
            // 
            redundancySeparator.Name = "redundancySeparator";
            redundancySeparator.Size = new System.Drawing.Size(195, 6);
            // 
            // switchMenuItem
            // 
            switchMenuItem.Name = "switchMenuItem";
            switchMenuItem.Size = new System.Drawing.Size(198, 22);
            switchMenuItem.Text = "Switch";
            switchMenuItem.Click += SwitchMenuItemClick;
            // 
            // mirrorMenuItem
            // 
            mirrorMenuItem.Checked = true;
            mirrorMenuItem.CheckOnClick = true;
            mirrorMenuItem.CheckState = CheckState.Checked;
            mirrorMenuItem.Name = "mirrorMenuItem";
            mirrorMenuItem.Size = new System.Drawing.Size(198, 22);
            mirrorMenuItem.Text = "Mirror";
            mirrorMenuItem.Click += MirrorMenuItemClick;
            // 
            // toolStripSeparator17
            // 
            toolStripSeparator17.Name = "toolStripSeparator17";
            toolStripSeparator17.Size = new System.Drawing.Size(195, 6);
            // 
            // propertiesMenuItem
            // 
            propertiesMenuItem.Name = "propertiesMenuItem";
            propertiesMenuItem.ShortcutKeys = (Keys) ((((Keys.LButton | Keys.MButton) | Keys.Back) | Keys.Alt));
            propertiesMenuItem.Size = new System.Drawing.Size(198, 22);
            propertiesMenuItem.Text = "Properties";
            propertiesMenuItem.Click += PropertiesEditMenuItemClick;
            // 
            // propertiesMenuItem2
            // 
            propertiesMenuItem2.Name = "propertiesMenuItem2";
            propertiesMenuItem2.ShortcutKeys = (Keys) ((Keys.Space | Keys.Control));
            propertiesMenuItem2.Size = new System.Drawing.Size(198, 22);
            propertiesMenuItem2.Text = "Properties2";
            propertiesMenuItem2.Visible = false;
            propertiesMenuItem2.Click += PropertiesEditMenuItemClick;
            // 
            // toolsMenuItem
            // 
            toolsMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                connectionMenuItem,
                discoveryMenuItem,
                toolStripSeparator6,
                isagraphMenuItem,
                buildMenuItem,
                buildAndExportToolStripMenuItem,
                downloadMenuItem,
                uploadMenuItem,
                toolStripSeparator8,
                restartMenuItem,
                toolStripSeparator12,
                advancedMenuItem,
                toolStripSeparator4,
                statusMenuItem,
                toggleDevMenuItem,
                toggleMaintenanceMenuItem
            });
            toolsMenuItem.Name = "toolsMenuItem";
            toolsMenuItem.Size = new System.Drawing.Size(48, 20);
            toolsMenuItem.Text = "Tools";
            toolsMenuItem.Click += ToolsMenuItemClick;
            // 
            // connectionMenuItem
            // 
            connectionMenuItem.Image = (Image) (resources.GetObject("connectionMenuItem.Image"));
            connectionMenuItem.Name = "connectionMenuItem";
            connectionMenuItem.ShortcutKeys = Keys.F3;
            connectionMenuItem.Size = new System.Drawing.Size(160, 22);
            connectionMenuItem.Text = "Connection";
            connectionMenuItem.Click += ConnectionToolsMenuItemClick;
            // 
            // discoveryMenuItem
            // 
            discoveryMenuItem.Image = Resources.discovery;
            discoveryMenuItem.Name = "discoveryMenuItem";
            discoveryMenuItem.ShortcutKeys = Keys.F6;
            discoveryMenuItem.Size = new System.Drawing.Size(160, 22);
            discoveryMenuItem.Text = "Discovery";
            discoveryMenuItem.Click += DiscoveryMenuItemClick;
            // 
            // toolStripSeparator6
            // 
            toolStripSeparator6.Name = "toolStripSeparator6";
            toolStripSeparator6.Size = new System.Drawing.Size(157, 6);
            // 
            // isagraphMenuItem
            // 
            isagraphMenuItem.Image = (Image) (resources.GetObject("isagraphMenuItem.Image"));
            isagraphMenuItem.Name = "isagraphMenuItem";
            isagraphMenuItem.ShortcutKeys = Keys.F5;
            isagraphMenuItem.Size = new System.Drawing.Size(160, 22);
            isagraphMenuItem.Text = "ISaGRAF";
            // 
            // buildMenuItem
            // 
            buildMenuItem.Image = (Image) (resources.GetObject("buildMenuItem.Image"));
            buildMenuItem.Name = "buildMenuItem";
            buildMenuItem.ShortcutKeys = Keys.F9;
            buildMenuItem.Size = new System.Drawing.Size(160, 22);
            buildMenuItem.Text = "Build";
            // 
            // buildAndExportToolStripMenuItem
            // 
            buildAndExportToolStripMenuItem.Name = "buildAndExportToolStripMenuItem";
            buildAndExportToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            buildAndExportToolStripMenuItem.Text = "Build and Export";
            // 
            // downloadMenuItem
            // 
            downloadMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                configDownloadMenuItem,
                logicDownloadMenuItem,
                configLogicDownloadMenuItem,
                configLogicAndProjectMenuItem,
                toolStripSeparator14,
                firmwareDownloadMenuItem
            });
            downloadMenuItem.Image = (Image) (resources.GetObject("downloadMenuItem.Image"));
            downloadMenuItem.Name = "downloadMenuItem";
            downloadMenuItem.Size = new System.Drawing.Size(160, 22);
            downloadMenuItem.Text = "Download";
            // 
            // configDownloadMenuItem
            // 
            configDownloadMenuItem.Name = "configDownloadMenuItem";
            configDownloadMenuItem.Size = new System.Drawing.Size(246, 22);
            configDownloadMenuItem.Text = "Configuration";
            // 
            // logicDownloadMenuItem
            // 
            logicDownloadMenuItem.Name = "logicDownloadMenuItem";
            logicDownloadMenuItem.Size = new System.Drawing.Size(246, 22);
            logicDownloadMenuItem.Text = "Logic";
            // 
            // configLogicDownloadMenuItem
            // 
            configLogicDownloadMenuItem.Name = "configLogicDownloadMenuItem";
            configLogicDownloadMenuItem.Size = new System.Drawing.Size(246, 22);
            configLogicDownloadMenuItem.Text = "Configuration and Logic";
            // 
            // configLogicAndProjectMenuItem
            // 
            configLogicAndProjectMenuItem.Name = "configLogicAndProjectMenuItem";
            configLogicAndProjectMenuItem.Size = new System.Drawing.Size(246, 22);
            configLogicAndProjectMenuItem.Text = "Configuration, Logic and Project";
            // 
            // toolStripSeparator14
            // 
            toolStripSeparator14.Name = "toolStripSeparator14";
            toolStripSeparator14.Size = new System.Drawing.Size(243, 6);
            // 
            // firmwareDownloadMenuItem
            // 
            firmwareDownloadMenuItem.Name = "firmwareDownloadMenuItem";
            firmwareDownloadMenuItem.Size = new System.Drawing.Size(246, 22);
            firmwareDownloadMenuItem.Text = "Firmware";
            // 
            // uploadMenuItem
            // 
            uploadMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                configurationToolStripMenuItem,
                serviceReportToolStripMenuItem
            });
            uploadMenuItem.Name = "uploadMenuItem";
            uploadMenuItem.Size = new System.Drawing.Size(160, 22);
            uploadMenuItem.Text = "Upload";
            // 
            // configurationToolStripMenuItem
            // 
            configurationToolStripMenuItem.Name = "configurationToolStripMenuItem";
            configurationToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            configurationToolStripMenuItem.Text = "Configuration";
            configurationToolStripMenuItem.Click += UploadConfMenuItemClick;
            // 
            // serviceReportToolStripMenuItem
            // 
            serviceReportToolStripMenuItem.Name = "serviceReportToolStripMenuItem";
            serviceReportToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            serviceReportToolStripMenuItem.Text = "Service Report";
            // 
            // toolStripSeparator8
            // 
            toolStripSeparator8.Name = "toolStripSeparator8";
            toolStripSeparator8.Size = new System.Drawing.Size(157, 6);
            // 
            // restartMenuItem
            // 
            restartMenuItem.Name = "restartMenuItem";
            restartMenuItem.Size = new System.Drawing.Size(160, 22);
            restartMenuItem.Text = "Restart";
            restartMenuItem.Click += ColdStartRtuMenuItemClick;
            // 
            // toolStripSeparator12
            // 
            toolStripSeparator12.Name = "toolStripSeparator12";
            toolStripSeparator12.Size = new System.Drawing.Size(157, 6);
            // 
            // advancedMenuItem
            // 
            advancedMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                downloadMC30FirmwareToolStripMenuItem
            });
            advancedMenuItem.Name = "advancedMenuItem";
            advancedMenuItem.Size = new System.Drawing.Size(160, 22);
            advancedMenuItem.Text = "Advanced";
            // 
            // downloadMC30FirmwareToolStripMenuItem
            // 
            downloadMC30FirmwareToolStripMenuItem.Name = "downloadMC30FirmwareToolStripMenuItem";
            downloadMC30FirmwareToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            downloadMC30FirmwareToolStripMenuItem.Text = "Download  firmware";
            downloadMC30FirmwareToolStripMenuItem.Click += DownloadMc30FirmwareToolStripMenuItemClick;
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new System.Drawing.Size(157, 6);
            // 
            // statusMenuItem
            // 
            statusMenuItem.Image = Resources.status_16;
            statusMenuItem.Name = "statusMenuItem";
            statusMenuItem.ShortcutKeys = Keys.F10;
            statusMenuItem.Size = new System.Drawing.Size(160, 22);
            statusMenuItem.Text = "Status";
            statusMenuItem.Click += StatusMenuItemClick;
            // 
            // toggleDevMenuItem
            // 
            toggleDevMenuItem.Name = "toggleDevMenuItem";
            toggleDevMenuItem.ShortcutKeys =
                ((Keys) ((((Keys.D | Keys.Shift) | Keys.Control) | Keys.Alt)));
            toggleDevMenuItem.ShowShortcutKeys = false;
            toggleDevMenuItem.Size = new System.Drawing.Size(160, 22);
            toggleDevMenuItem.Text = "Toggle Dev";
            toggleDevMenuItem.Visible = false;
            toggleDevMenuItem.Click += ToggleDevToolStripMenuItemClick;
            // 
            // toggleMaintenanceMenuItem
            // 
            toggleMaintenanceMenuItem.Name = "toggleMaintenanceMenuItem";
            toggleMaintenanceMenuItem.ShortcutKeys =
                ((Keys)
                    (((((Keys.Back | Keys.ShiftKey) | Keys.Space) | Keys.Shift) | Keys.Control |
                      Keys.Alt)));
            toggleMaintenanceMenuItem.ShowShortcutKeys = false;
            toggleMaintenanceMenuItem.Size = new System.Drawing.Size(160, 22);
            toggleMaintenanceMenuItem.Text = "Toggle Maint";
            toggleMaintenanceMenuItem.Visible = false;
            toggleMaintenanceMenuItem.Click += ToggleMaintenanceToolStripMenuItemClick;
            // 
            // helpStripMenuItem
            // 
            helpStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                contentsMenuItem,
                showLogFilesToolStripMenuItem,
                toolStripSeparator16,
                aboutMenuItem
            });
            helpStripMenuItem.Name = "helpStripMenuItem";
            helpStripMenuItem.Size = new System.Drawing.Size(44, 20);
            helpStripMenuItem.Text = "Help";
            // 
            // contentsMenuItem
            // 
            contentsMenuItem.MergeIndex = 10;
            contentsMenuItem.Name = "contentsMenuItem";
            contentsMenuItem.ShortcutKeys = Keys.F1;
            contentsMenuItem.Size = new System.Drawing.Size(159, 22);
            contentsMenuItem.Text = "&User Manual";
            // 
            // showLogFilesToolStripMenuItem
            // 
            showLogFilesToolStripMenuItem.Name = "showLogFilesToolStripMenuItem";
            showLogFilesToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            showLogFilesToolStripMenuItem.Text = "Show log files";
            // 
            // toolStripSeparator16
            // 
            toolStripSeparator16.MergeIndex = 20;
            toolStripSeparator16.Name = "toolStripSeparator16";
            toolStripSeparator16.Size = new System.Drawing.Size(156, 6);
            // 
            // aboutMenuItem
            // 
            aboutMenuItem.MergeIndex = 30;
            aboutMenuItem.Name = "aboutMenuItem";
            aboutMenuItem.Size = new System.Drawing.Size(159, 22);
            aboutMenuItem.Text = "&About";
            // 
            // toolStrip1
            // 
            toolStrip1.AutoSize = false;
            toolStrip1.Items.AddRange(new ToolStripItem[]
            {
                newToolbarButton, openToolbarButton,
                saveToolbarButton,
                toolStripSeparator5, discoveryToolStripButton,
                connectionToolbarButton, connectionToolbarSplitButton,
                statusToolbarButton, toolStripSeparator10, isagrafToolbarButton, buildToolbarButton,
                toolStripSeparator3, downloadToolbarButton, toolStripSeparator11,
                helpToolbarButton, redundancyToolbarButton, duplicateToolbarButton, mirrortoolStripButton
            });
            toolStrip1.Location = new System.Drawing.Point(0, 24);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Padding = new Padding(0);
            toolStrip1.Size = new System.Drawing.Size(998, 45);
            toolStrip1.Stretch = true;
            toolStrip1.TabIndex = 1;
            toolStrip1.Text = "toolStrip1";
            // 
            // newToolbarButton
            // 
            newToolbarButton.AutoSize = false;
            newToolbarButton.DropDownItems.AddRange(new ToolStripItem[]
            {
                projectToolbarItem,
                groupToolbarItem,
                rtuToolbarItem,
                moduleToolbarItem,
                newVariablesToolbarItem,
                addFTAToolBarItem
            });
            newToolbarButton.Image = (Image) (resources.GetObject("newToolbarButton.Image"));
            newToolbarButton.ImageScaling = ToolStripItemImageScaling.None;
            newToolbarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            newToolbarButton.Name = "newToolbarButton";
            newToolbarButton.Size = new System.Drawing.Size(55, 50);
            newToolbarButton.Text = "&New";
            newToolbarButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            newToolbarButton.TextImageRelation = TextImageRelation.ImageAboveText;
            // 
            // projectToolbarItem
            // 
            projectToolbarItem.Image = Resources.project;
            projectToolbarItem.Name = "projectToolbarItem";
            projectToolbarItem.Size = new System.Drawing.Size(129, 22);
            projectToolbarItem.Text = "Project";
            projectToolbarItem.Click += ProjectToolStripMenuItemClick;
            // 
            // groupToolbarItem
            // 
            groupToolbarItem.Image = Resources.group;
            groupToolbarItem.Name = "groupToolbarItem";
            groupToolbarItem.Size = new System.Drawing.Size(129, 22);
            groupToolbarItem.Text = "Group";
            groupToolbarItem.Click += GroupMenuItemClick;
            // 
            // rtuToolbarItem
            // 
            rtuToolbarItem.Image = Resources.rack;
            rtuToolbarItem.Name = "rtuToolbarItem";
            rtuToolbarItem.Size = new System.Drawing.Size(129, 22);
            rtuToolbarItem.Text = "RTU";
            rtuToolbarItem.Click += RtuToolStripMenuItemClick;
            // 
            // moduleToolbarItem
            // 
            moduleToolbarItem.Image = Resources.cp30;
            moduleToolbarItem.Name = "moduleToolbarItem";
            moduleToolbarItem.Size = new System.Drawing.Size(129, 22);
            moduleToolbarItem.Text = "Module";
            moduleToolbarItem.Click += ModuleToolStripMenuItemClick;
            // 
            // newVariablesToolbarItem
            // 
            newVariablesToolbarItem.Image = Resources.dictionary;
            newVariablesToolbarItem.Name = "newVariablesToolbarItem";
            newVariablesToolbarItem.Size = new System.Drawing.Size(129, 22);
            newVariablesToolbarItem.Text = "Variables";
            newVariablesToolbarItem.Click += NewVariableMenuItemClick;
            addFTAToolBarItem.Name = "addFTAToolBarItem";
            addFTAToolBarItem.Size = new System.Drawing.Size(129, 22);
            addFTAToolBarItem.Text = "FTA server";
            addFTAToolBarItem.Visible = false;

            // 
            // openToolbarButton
            // 
            openToolbarButton.AutoSize = false;
            openToolbarButton.Image = (Image) (resources.GetObject("openToolbarButton.Image"));
            openToolbarButton.ImageScaling = ToolStripItemImageScaling.None;
            openToolbarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            openToolbarButton.Name = "openToolbarButton";
            openToolbarButton.Size = new System.Drawing.Size(55, 50);
            openToolbarButton.Text = "Open";
            openToolbarButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            openToolbarButton.TextImageRelation = TextImageRelation.ImageAboveText;
            openToolbarButton.Click += OpenToolStripMenuItemClick;
            // 
            // saveToolbarButton
            // 
            saveToolbarButton.AutoSize = false;
            saveToolbarButton.Image = (Image) (resources.GetObject("saveToolbarButton.Image"));
            saveToolbarButton.ImageScaling = ToolStripItemImageScaling.None;
            saveToolbarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            saveToolbarButton.Name = "saveToolbarButton";
            saveToolbarButton.Size = new System.Drawing.Size(55, 50);
            saveToolbarButton.Text = "Save";
            saveToolbarButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            saveToolbarButton.TextImageRelation = TextImageRelation.ImageAboveText;
            saveToolbarButton.ToolTipText = "Save";
            saveToolbarButton.Click += SaveToolStripMenuItemClick;
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            toolStripSeparator5.Size = new System.Drawing.Size(6, 45);
            // 
            // discoveryToolStripButton
            // 
            discoveryToolStripButton.AutoSize = false;
            discoveryToolStripButton.Image = Resources.discovery;
            discoveryToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            discoveryToolStripButton.Name = "discoveryToolStripButton";
            discoveryToolStripButton.Size = new System.Drawing.Size(55, 50);
            discoveryToolStripButton.Text = "Discovery";
            discoveryToolStripButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            discoveryToolStripButton.TextImageRelation = TextImageRelation.ImageAboveText;
            discoveryToolStripButton.Click += DiscoveryButtonClick;
            // 
            // connectionToolbarButton
            // 
            connectionToolbarButton.Image = Resources.connection16_16;
            connectionToolbarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            connectionToolbarButton.Name = "connectionToolbarButton";
            connectionToolbarButton.Size = new System.Drawing.Size(73, 42);
            connectionToolbarButton.Text = "Connection";
            connectionToolbarButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            connectionToolbarButton.TextImageRelation = TextImageRelation.ImageAboveText;
            // 
            // connectionToolbarSplitButton
            // 
            connectionToolbarSplitButton.Image = Resources.connection16_16;
            connectionToolbarSplitButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            connectionToolbarSplitButton.Name = "connectionToolbarSplitButton";
            connectionToolbarSplitButton.Size = new System.Drawing.Size(85, 42);
            connectionToolbarSplitButton.Text = "Connection";
            connectionToolbarSplitButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            connectionToolbarSplitButton.TextImageRelation = TextImageRelation.ImageAboveText;
            connectionToolbarSplitButton.ToolTipText = "Connection";
            // 
            // statusToolbarButton
            // 
            statusToolbarButton.AutoSize = false;
            statusToolbarButton.Image = Resources.status_16;
            statusToolbarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            statusToolbarButton.Name = "statusToolbarButton";
            statusToolbarButton.Size = new System.Drawing.Size(55, 50);
            statusToolbarButton.Text = "Status";
            statusToolbarButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            statusToolbarButton.TextImageRelation = TextImageRelation.ImageAboveText;
            statusToolbarButton.Click += StatusMenuItemClick;
            // 
            // toolStripSeparator10
            // 
            toolStripSeparator10.Name = "toolStripSeparator10";
            toolStripSeparator10.Size = new System.Drawing.Size(6, 45);
            // 
            // isagrafToolbarButton
            // 
            isagrafToolbarButton.AutoSize = false;
            isagrafToolbarButton.Image = (Image) (resources.GetObject("isagrafToolbarButton.Image"));
            isagrafToolbarButton.ImageScaling = ToolStripItemImageScaling.None;
            isagrafToolbarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            isagrafToolbarButton.Name = "isagrafToolbarButton";
            isagrafToolbarButton.Size = new System.Drawing.Size(55, 50);
            isagrafToolbarButton.Text = "ISaGRAF";
            isagrafToolbarButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            isagrafToolbarButton.TextImageRelation = TextImageRelation.ImageAboveText;
            // 
            // buildToolbarButton
            // 
            buildToolbarButton.AutoSize = false;
            buildToolbarButton.Image = (Image) (resources.GetObject("buildToolbarButton.Image"));
            buildToolbarButton.ImageScaling = ToolStripItemImageScaling.None;
            buildToolbarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            buildToolbarButton.Name = "buildToolbarButton";
            buildToolbarButton.Size = new System.Drawing.Size(55, 50);
            buildToolbarButton.Text = "Build";
            buildToolbarButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            buildToolbarButton.TextImageRelation = TextImageRelation.ImageAboveText;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new System.Drawing.Size(6, 45);
            // 
            // downloadToolbarButton
            // 
            downloadToolbarButton.AutoSize = false;
            downloadToolbarButton.DropDownItems.AddRange(new ToolStripItem[]
            {
                configDownloadToolbarItem,
                logicDownloadToolbarItem,
                configLogicDownloadToolbarItem,
                configLogicAndProjectToolbarItem,
                toolStripSeparator9,
                firmwareDownloadToolbarItem
            });
            downloadToolbarButton.Image = (Image) (resources.GetObject("downloadToolbarButton.Image"));
            downloadToolbarButton.ImageScaling = ToolStripItemImageScaling.None;
            downloadToolbarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            downloadToolbarButton.Name = "downloadToolbarButton";
            downloadToolbarButton.Size = new System.Drawing.Size(70, 50);
            downloadToolbarButton.Text = "Download";
            downloadToolbarButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            downloadToolbarButton.TextImageRelation = TextImageRelation.ImageAboveText;
            // 
            // configDownloadToolbarItem
            // 
            configDownloadToolbarItem.Name = "configDownloadToolbarItem";
            configDownloadToolbarItem.Size = new System.Drawing.Size(246, 22);
            configDownloadToolbarItem.Text = "Configuration";
            // 
            // logicDownloadToolbarItem
            // 
            logicDownloadToolbarItem.Name = "logicDownloadToolbarItem";
            logicDownloadToolbarItem.Size = new System.Drawing.Size(246, 22);
            logicDownloadToolbarItem.Text = "Logic";
            // 
            // configLogicDownloadToolbarItem
            // 
            configLogicDownloadToolbarItem.Name = "configLogicDownloadToolbarItem";
            configLogicDownloadToolbarItem.Size = new System.Drawing.Size(246, 22);
            configLogicDownloadToolbarItem.Text = "Configuration and  Logic";
            // 
            // configLogicAndProjectToolbarItem
            // 
            configLogicAndProjectToolbarItem.Name = "configLogicAndProjectToolbarItem";
            configLogicAndProjectToolbarItem.Size = new System.Drawing.Size(246, 22);
            configLogicAndProjectToolbarItem.Text = "Configuration, Logic and Project";
            // 
            // toolStripSeparator9
            // 
            toolStripSeparator9.Name = "toolStripSeparator9";
            toolStripSeparator9.Size = new System.Drawing.Size(243, 6);
            // 
            // firmwareDownloadToolbarItem
            // 
            firmwareDownloadToolbarItem.Name = "firmwareDownloadToolbarItem";
            firmwareDownloadToolbarItem.Size = new System.Drawing.Size(246, 22);
            firmwareDownloadToolbarItem.Text = "Firmware";
            // 
            // toolStripSeparator11
            // 
            toolStripSeparator11.Name = "toolStripSeparator11";
            toolStripSeparator11.Size = new System.Drawing.Size(6, 45);
            // 
            // helpToolbarButton
            // 
            helpToolbarButton.AutoSize = false;
            helpToolbarButton.Image = (Image) (resources.GetObject("helpToolbarButton.Image"));
            helpToolbarButton.ImageScaling = ToolStripItemImageScaling.None;
            helpToolbarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            helpToolbarButton.Name = "helpToolbarButton";
            helpToolbarButton.Size = new System.Drawing.Size(55, 50);
            helpToolbarButton.Text = "Help";
            helpToolbarButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            helpToolbarButton.TextImageRelation = TextImageRelation.ImageAboveText;
            helpToolbarButton.Click += HelpToolbarButtonClick;
            // 
            // redundancyToolbarButton
            // 
            redundancyToolbarButton.Alignment = ToolStripItemAlignment.Right;
            redundancyToolbarButton.AutoSize = false;
            redundancyToolbarButton.Image = Resources.redundancy;
            redundancyToolbarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            redundancyToolbarButton.Margin = new Padding(0, 1, 20, 2);
            redundancyToolbarButton.Name = "redundancyToolbarButton";
            redundancyToolbarButton.Size = new System.Drawing.Size(55, 50);
            redundancyToolbarButton.Text = "Switch";
            redundancyToolbarButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            redundancyToolbarButton.TextImageRelation = TextImageRelation.ImageAboveText;
            redundancyToolbarButton.ToolTipText = "Displaying Primary Processor Settings";
            redundancyToolbarButton.Click += RedundancyButtonClick;
            // 
            // duplicateToolbarButton
            // 
            duplicateToolbarButton.Alignment = ToolStripItemAlignment.Right;
            duplicateToolbarButton.AutoSize = false;
            duplicateToolbarButton.Image = Resources.duplicate;
            duplicateToolbarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            duplicateToolbarButton.Name = "duplicateToolbarButton";
            duplicateToolbarButton.Size = new System.Drawing.Size(61, 50);
            duplicateToolbarButton.Text = "Duplicate";
            duplicateToolbarButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            duplicateToolbarButton.TextImageRelation = TextImageRelation.ImageAboveText;
            duplicateToolbarButton.ToolTipText = "Copy Primary processor settings to Secondary";
            duplicateToolbarButton.Click += DuplicateToolbarButtonClick;
            // 
            // mirrortoolStripButton
            // 
            mirrortoolStripButton.Alignment = ToolStripItemAlignment.Right;
            mirrortoolStripButton.AutoSize = false;
            mirrortoolStripButton.CheckOnClick = true;
            mirrortoolStripButton.Image = Resources.mirror;
            mirrortoolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            mirrortoolStripButton.Name = "mirrortoolStripButton";
            mirrortoolStripButton.Size = new System.Drawing.Size(55, 50);
            mirrortoolStripButton.Text = "Mirror";
            mirrortoolStripButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            mirrortoolStripButton.TextImageRelation = TextImageRelation.ImageAboveText;
            mirrortoolStripButton.Click += MirrorButtonClick;
            // 
            // splitContainer1
            // 
            splitContainer1.Anchor = (AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Bottom)
                                                      | AnchorStyles.Left)
                                                     | AnchorStyles.Right);
            splitContainer1.Location = new System.Drawing.Point(4, 72);
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.BackColor = SystemColors.Highlight;
            splitContainer1.Panel1.Controls.Add(wunderProjects);
            splitContainer1.Panel1.Controls.Add(wunderDictionary);
            splitContainer1.Panel1.Controls.Add(wunderEventLog);
            splitContainer1.Panel1.Controls.Add(wunderCapture);
            splitContainer1.Panel1.Controls.Add(wunderMap);
            splitContainer1.Panel1.Controls.Add(MainFormModeName);
            splitContainer1.Panel1.Controls.Add(treeView1);
            splitContainer1.Panel1.Padding = new Padding(1);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.BackColor = System.Drawing.Color.Transparent;
            splitContainer1.Panel2.CausesValidation = false;
            splitContainer1.Panel2.ForeColor = SystemColors.ControlDarkDark;
            splitContainer1.Panel2.RightToLeft = RightToLeft.No;
            splitContainer1.Panel2.Paint += SplitContainer1Panel2Paint;
            splitContainer1.Size = new System.Drawing.Size(990, 586);
            splitContainer1.SplitterDistance = 220;
            splitContainer1.TabIndex = 0;
            // 
            // wunderProjects
            // 
            wunderProjects.Dock = DockStyle.Bottom;
            wunderProjects.Image = Resources.project24;
            wunderProjects.Location = new System.Drawing.Point(1, 430);
            wunderProjects.Mode = MainFormMode.ProjectView;
            wunderProjects.Name = "wunderProjects";
            wunderProjects.Size = new System.Drawing.Size(218, 31);
            wunderProjects.TabIndex = 5;
            wunderProjects.WunderText = "  Projects";
            // 
            // wunderDictionary
            // 
            wunderDictionary.Dock = DockStyle.Bottom;
            wunderDictionary.Image = Resources.dictionary24;
            wunderDictionary.Location = new System.Drawing.Point(1, 461);
            wunderDictionary.Mode = MainFormMode.DictionaryView;
            wunderDictionary.Name = "wunderDictionary";
            wunderDictionary.Size = new System.Drawing.Size(218, 31);
            wunderDictionary.TabIndex = 5;
            wunderDictionary.WunderText = "  Dictionary";
            // 
            // wunderEventLog
            // 
            wunderEventLog.Dock = DockStyle.Bottom;
            wunderEventLog.Image = Resources.eventLog;
            wunderEventLog.Location = new System.Drawing.Point(1, 492);
            wunderEventLog.Mode = MainFormMode.EventlogView;
            wunderEventLog.Name = "wunderEventLog";
            wunderEventLog.Size = new System.Drawing.Size(218, 31);
            wunderEventLog.TabIndex = 5;
            wunderEventLog.WunderText = "  Event Log";
            // 
            // wunderCapture
            // 
            wunderCapture.Dock = DockStyle.Bottom;
            wunderCapture.Image = Resources.capture;
            wunderCapture.Location = new System.Drawing.Point(1, 523);
            wunderCapture.Mode = MainFormMode.CommsAnalyzer;
            wunderCapture.Name = "wunderCapture";
            wunderCapture.Size = new System.Drawing.Size(218, 31);
            wunderCapture.TabIndex = 5;
            wunderCapture.WunderText = "  Comms Analyzer";
            // 
            // wunderMap
            // 
            wunderMap.Dock = DockStyle.Bottom;
            wunderMap.Image = Resources.compass;
            wunderMap.Location = new System.Drawing.Point(1, 554);
            wunderMap.Mode = MainFormMode.MapView;
            wunderMap.Name = "wunderMap";
            wunderMap.Size = new System.Drawing.Size(218, 31);
            wunderMap.TabIndex = 5;
            wunderMap.WunderText = "  Map";
            // 
            // MainFormModeName
            // 
            MainFormModeName.BackColor = SystemColors.GradientActiveCaption;
            MainFormModeName.BackgroundImageLayout = ImageLayout.None;
            MainFormModeName.Controls.Add(titleLabel);
            MainFormModeName.Dock = DockStyle.Top;
            MainFormModeName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F,
                System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            MainFormModeName.Location = new System.Drawing.Point(1, 1);
            MainFormModeName.Name = "MainFormModeName";
            MainFormModeName.Size = new System.Drawing.Size(218, 25);
            MainFormModeName.TabIndex = 4;
            MainFormModeName.Resize += MainFormModeNameResize;
            // 
            // titleLabel
            // 
            titleLabel.AutoSize = true;
            titleLabel.BackColor = System.Drawing.Color.Transparent;
            titleLabel.Font
                = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold,
                    System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            titleLabel.ForeColor = System.Drawing.Color.White;
            titleLabel.Location = new System.Drawing.Point(4, 4);
            titleLabel.Margin = new Padding(4, 0, 4, 0);
            titleLabel.Name = "titleLabel";
            titleLabel.Size = new System.Drawing.Size(72, 19);
            titleLabel.TabIndex = 0;
            titleLabel.Text = "Projects";
            titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // treeView1
            // 
            treeView1.AllowDrop = true;
            treeView1.Anchor = (AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Bottom)
                                                | AnchorStyles.Left)
                                               | AnchorStyles.Right);
            treeView1.BorderStyle = BorderStyle.None;
            treeView1.DrawMode = TreeViewDrawMode.OwnerDrawAll;
            treeView1.HideSelection = false;
            treeView1.ImageIndex = 0;
            treeView1.ImageList = treeNodeImageList;
            treeView1.Location = new System.Drawing.Point(1, 25);
            treeView1.Margin = new Padding(4, 8, 4, 4);
            treeView1.Name = "treeView1";
            treeView1.SelectedImageIndex = 0;
            treeView1.ShowLines = false;
            treeView1.ShowNodeToolTips = true;
            treeView1.Size = new System.Drawing.Size(218, 407);
            treeView1.TabIndex = 0;
            treeView1.AfterLabelEdit += TreeView1AfterLabelEdit;
            treeView1.AfterCollapse += TreeView1AfterCollapse;
            treeView1.DrawNode += TreeView1DrawNode;
            treeView1.ItemDrag += TreeView1ItemDrag;
            treeView1.BeforeSelect += TreeView1BeforeSelect;
            treeView1.AfterSelect += TreeView1AfterSelect;
            treeView1.NodeMouseClick += TreeView1NodeMouseClick;
            treeView1.NodeMouseDoubleClick += TreeView1NodeMouseDoubleClick;
            treeView1.DragDrop += TreeView1DragDrop;
            treeView1.DragOver += TreeView1DragOver;
            // 
            // treeNodeImageList
            // 
            treeNodeImageList.ColorDepth = ColorDepth.Depth32Bit;
            treeNodeImageList.ImageSize = new System.Drawing.Size(16, 16);
            treeNodeImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // statusBarToolStrip
            // 
            statusBarToolStrip.AutoSize = false;
            statusBarToolStrip.BackColor = SystemColors.Control;
            statusBarToolStrip.BackgroundImage = Resources.Status_Bar_Background;
            statusBarToolStrip.BackgroundImageLayout = ImageLayout.Stretch;
            statusBarToolStrip.Dock = DockStyle.Bottom;
            statusBarToolStrip.GripStyle = ToolStripGripStyle.Hidden;
            statusBarToolStrip.Items.AddRange(new ToolStripItem[]
            {
                TBStatusLabel,
                onlineLabel,
                redundStripSeparator,
                redundStripLabel,
                TBStatusSplitter2,
                TBStatusProgress,
                TBStatusSplitter1
            });
            statusBarToolStrip.Location = new System.Drawing.Point(0, 661);
            statusBarToolStrip.Name = "statusBarToolStrip";
            statusBarToolStrip.Size = new System.Drawing.Size(998, 24);
            statusBarToolStrip.TabIndex = 2;
            statusBarToolStrip.Text = "toolStrip2";
            // 
            // TBStatusLabel
            // 
            TBStatusLabel.Name = "TBStatusLabel";
            TBStatusLabel.Padding = new Padding(15, 0, 0, 0);
            TBStatusLabel.Size = new System.Drawing.Size(15, 21);
            // 
            // onlineLabel
            // 
            onlineLabel.Alignment = ToolStripItemAlignment.Right;
            onlineLabel.AutoSize = false;
            onlineLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            onlineLabel.Name = "onlineLabel";
            onlineLabel.Size = new System.Drawing.Size(120, 22);
            onlineLabel.Text = "Not Connected";
            // 
            // redundStripSeparator
            // 
            redundStripSeparator.Alignment = ToolStripItemAlignment.Right;
            redundStripSeparator.Name = "redundStripSeparator";
            redundStripSeparator.Size = new System.Drawing.Size(6, 24);
            // 
            // redundStripLabel
            // 
            redundStripLabel.Alignment = ToolStripItemAlignment.Right;
            redundStripLabel.AutoSize = false;
            redundStripLabel.Name = "redundStripLabel";
            redundStripLabel.Size = new System.Drawing.Size(120, 21);
            redundStripLabel.Text = "Secondary Processor";
            // 
            // TBStatusSplitter2
            // 
            TBStatusSplitter2.Alignment = ToolStripItemAlignment.Right;
            TBStatusSplitter2.Name = "TBStatusSplitter2";
            TBStatusSplitter2.Size = new System.Drawing.Size(6, 24);
            // 
            // TBStatusProgress
            // 
            TBStatusProgress.Alignment = ToolStripItemAlignment.Right;
            TBStatusProgress.AutoSize = false;
            TBStatusProgress.Margin = new Padding(1, 2, 10, 1);
            TBStatusProgress.Name = "TBStatusProgress";
            TBStatusProgress.Size = new System.Drawing.Size(100, 16);
            TBStatusProgress.Visible = false;
            // 
            // TBStatusSplitter1
            // 
            TBStatusSplitter1.Alignment = ToolStripItemAlignment.Right;
            TBStatusSplitter1.Name = "TBStatusSplitter1";
            TBStatusSplitter1.Size = new System.Drawing.Size(6, 24);
            TBStatusSplitter1.Visible = false;
            // 
            // ProgressBarTimer
            // 
            ProgressBarTimer.Enabled = true;
            ProgressBarTimer.Interval = 200;
            ProgressBarTimer.Tick += ProgressBarTimerTick;
            // 
            // errorProvider
            // 
            errorProvider.ContainerControl = this;
            // 
            // MainForm
            // 
            AllowDrop = true;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.InactiveCaptionText;
            ClientSize = new System.Drawing.Size(998, 685);
            Controls.Add(splitContainer1);
            Controls.Add(toolStrip1);
            Controls.Add(statusBarToolStrip);
            Controls.Add(menuStrip1);
			DoubleBuffered = true;
            Icon = (System.Drawing.Icon) (resources.GetObject("$this.Icon"));
            MainMenuStrip = menuStrip1;
            Name = "MainForm";
            SizeGripStyle = SizeGripStyle.Show;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "RTU App";
            FormClosing += OnFormClosing;
            Load += OnLoad;
            Shown += Form1Shown;
            DragDrop += Form1DragDrop;
            DragEnter += Form1DragEnter;
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            splitContainer1.Panel1.ResumeLayout(false);
            ((ISupportInitialize) (splitContainer1)).EndInit();
            splitContainer1.ResumeLayout(false);
            MainFormModeName.ResumeLayout(false);
            MainFormModeName.PerformLayout();
            statusBarToolStrip.ResumeLayout(false);
            statusBarToolStrip.PerformLayout();
            ((ISupportInitialize) (errorProvider)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #region Fields

        /// <summary>
        /// Mode buttons docked to the bottom of the left pane, each 31 pixels high and tagged with
        /// a MainFormMode value; Projects sits at y 430 and Map at y 554, and 430 + 5 × 31 = 585
        /// fills the 586-pixel pane less its 1-pixel padding.
        /// </summary>
        private WunderButton wunderMap;
        private WunderButton wunderCapture;
        private WunderButton wunderProjects;
        private WunderButton wunderDictionary;
        private WunderButton wunderEventLog;
        /// <summary>
        /// Bold white 12-point caption inside the MainFormModeName panel, starting as "Projects";
        /// the panel's Resize event goes to MainFormModeNameResize.
        /// </summary>
        private Label titleLabel;

        #endregion

        #region menu and tool stuff

        /// <summary>
        /// Fixed at 45 pixels high because AutoSize is off, while most of its buttons are set to
        /// 50.
        /// </summary>
        private ToolStrip toolStrip1;
        private ToolStripDropDownButton newToolbarButton;
        private ToolStripMenuItem projectToolbarItem;
        private ToolStripMenuItem groupToolbarItem;
        private ToolStripMenuItem rtuToolbarItem;
        private ToolStripMenuItem moduleToolbarItem;
        private ToolStripButton openToolbarButton;
        private ToolStripButton saveToolbarButton;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripButton discoveryToolStripButton;
        private ToolStripButton connectionToolbarButton;
        private ToolStripSplitButton connectionToolbarSplitButton;
        private ToolStripButton statusToolbarButton;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripButton isagrafToolbarButton;
        private ToolStripButton buildToolbarButton;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripDropDownButton downloadToolbarButton;
        private ToolStripMenuItem configDownloadToolbarItem;
        private ToolStripMenuItem logicDownloadToolbarItem;
        private ToolStripMenuItem configLogicDownloadToolbarItem;
        private ToolStripMenuItem configLogicAndProjectToolbarItem;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem firmwareDownloadToolbarItem;
        /// <summary>
        /// These three buttons are right-aligned, so they are laid out from the right edge in list
        /// order, with Redundancy outermost behind a 20-pixel right margin.
        /// </summary>
        private ToolStripButton redundancyToolbarButton;
        private ToolStripButton duplicateToolbarButton;
        /// <summary>
        /// Toggles its own checked state on each click, as mirrorMenuItem does, which starts out
        /// checked.
        /// </summary>
        private ToolStripButton mirrortoolStripButton;
        private ToolStripButton helpToolbarButton;
        private ToolStripSeparator toolStripSeparator11;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem newMenuItem;
        private ToolStripMenuItem newProjectMenuItem;
        private ToolStripMenuItem newGroupMenuItem;
        private ToolStripMenuItem newRtuMenuItem;
        private ToolStripMenuItem newModuleMenuItem;
        private ToolStripMenuItem newVariableMenuItem;
        private ToolStripMenuItem fTAToolStripMenuItem;
        private ToolStripMenuItem openMenuItem;
        private ToolStripMenuItem closeMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem saveMenuItem;
        private ToolStripMenuItem saveAsMenuItem;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem exportMenuItem;
        private ToolStripMenuItem toFileMenuItem;
        private ToolStripMenuItem toEmailMenuItem;
        private ToolStripMenuItem toExcelMenuItem;
        private ToolStripMenuItem importMenuItem;
        private ToolStripMenuItem fromExcelMenuItem;
        private ToolStripSeparator toolStripSeparator20;
        private ToolStripMenuItem recentProjectsMenuItem;
        private ToolStripSeparator toolStripSeparator13;
        private ToolStripMenuItem exitMenuItem;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem cutMenuItem;
        private ToolStripMenuItem copyMenuItem;
        private ToolStripMenuItem pasteMenuItem;
        private ToolStripSeparator toolStripSeparator15;
        private ToolStripMenuItem renameMenuItem;
        private ToolStripMenuItem deleteMenuItem;
        private ToolStripSeparator redundancySeparator;
        private ToolStripMenuItem switchMenuItem;
        private ToolStripMenuItem mirrorMenuItem;
        private ToolStripSeparator toolStripSeparator17;
        /// <summary>
        /// Its shortcut is built as LButton | MButton | Back | Alt; as key codes 1 | 4 | 8 = 13,
        /// which is Enter, so it fires on Alt+Enter. propertiesMenuItem2 stays hidden but routes
        /// Ctrl+Space to the same handler.
        /// </summary>
        private ToolStripMenuItem propertiesMenuItem;
        private ToolStripMenuItem propertiesMenuItem2;
        private ToolStripMenuItem toolsMenuItem;
        private ToolStripMenuItem connectionMenuItem;
        private ToolStripMenuItem discoveryMenuItem;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem isagraphMenuItem;
        private ToolStripMenuItem buildMenuItem;
        private ToolStripMenuItem buildAndExportToolStripMenuItem;
        private ToolStripMenuItem downloadMenuItem;
        private ToolStripMenuItem configDownloadMenuItem;
        private ToolStripMenuItem logicDownloadMenuItem;
        private ToolStripMenuItem configLogicDownloadMenuItem;
        private ToolStripMenuItem configLogicAndProjectMenuItem;
        private ToolStripSeparator toolStripSeparator14;
        private ToolStripMenuItem firmwareDownloadMenuItem;
        private ToolStripMenuItem uploadMenuItem;
        private ToolStripMenuItem configurationToolStripMenuItem;
        private ToolStripMenuItem serviceReportToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem restartMenuItem;
        private ToolStripSeparator toolStripSeparator12;
        private ToolStripMenuItem advancedMenuItem;
        private ToolStripMenuItem downloadMC30FirmwareToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem statusMenuItem;
        private ToolStripMenuItem toggleDevMenuItem;
        /// <summary>
        /// The hidden shortcut combines Back | ShiftKey | Space, 8 | 16 | 32 = 56, which is the D8
        /// key code, with Shift, Control and Alt.
        /// </summary>
        private ToolStripMenuItem toggleMaintenanceMenuItem;
        private ToolStripMenuItem helpStripMenuItem;
        private ToolStripMenuItem contentsMenuItem;
        private ToolStripMenuItem showLogFilesToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator16;
        private ToolStripMenuItem aboutMenuItem;
        private SplitContainer splitContainer1;
        /// <summary>
        /// Owner-drawn in full, so TreeView1DrawNode paints every node. It accepts drops through
        /// the ItemDrag, DragOver and DragDrop handlers and draws icons from treeNodeImageList.
        /// </summary>
        private TreeView treeView1;

        /// <summary>
        /// 16×16 icons at 32-bit depth; no images are added in InitializeComponent.
        /// </summary>
        private ImageList treeNodeImageList;
        private ToolStrip statusBarToolStrip;
        private ToolStripLabel onlineLabel;
        private ToolStripLabel TBStatusLabel;
        private ToolStripSeparator TBStatusSplitter2;
        /// <summary>
        /// Hidden at start together with TBStatusSplitter1.
        /// </summary>
        private ToolStripProgressBar TBStatusProgress;
        private ToolStripSeparator TBStatusSplitter1;
        private ToolStripLabel redundStripLabel;
        private ToolStripSeparator redundStripSeparator;
        /// <summary>
        /// Enabled from construction at 200 milliseconds, so ProgressBarTimerTick runs about five
        /// times a second.
        /// </summary>
        private Timer ProgressBarTimer;
        /// <summary>
        /// Bound to this form through ContainerControl so it can attach error icons to the form's
        /// controls.
        /// </summary>
        private ErrorProvider errorProvider;
        private ToolStripMenuItem newUserToolStripMenuItem;
        private ToolStripMenuItem newRoleToolStripMenuItem;
        private ToolStripMenuItem addFTAToolBarItem;
        private ToolStripMenuItem newVariablesToolbarItem;
        private Panel MainFormModeName;

        #endregion end fields
    }
}
