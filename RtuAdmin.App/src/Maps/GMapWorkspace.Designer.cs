namespace RtuAdmin.App.Maps
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using GMap.NET.WindowsForms;

    public partial class GMapWorkspace : UserControl
    {
        private IContainer components;

        private TextBox findBox;

        private Button findButton;

        private Button imageButton;

        private Panel lowerPanel;

        private GMapControl mapControl1;

        private ComboBox mapSourceCombo;

        private Panel panel1;

        private TrackBar zoomBar;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            mapControl1 = new GMapControl();
            panel1 = new Panel();
            mapSourceCombo = new ComboBox();
            findButton = new Button();
            findBox = new TextBox();
            imageButton = new Button();
            zoomBar = new TrackBar();
            lowerPanel = new Panel();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)zoomBar).BeginInit();
            SuspendLayout();
            // 
            // mapControl1
            // 
            mapControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            mapControl1.BackColor = Color.White;
            mapControl1.CanDragMap = true;
            mapControl1.GrayScaleMode = false;
            mapControl1.LevelsKeepInMemmory = 5;
            mapControl1.Location = new Point(1, 48);
            mapControl1.MapType = GMap.NET.MapType.GoogleMap;
            mapControl1.MarkersEnabled = true;
            mapControl1.MaxZoom = 17;
            mapControl1.MinZoom = 2;
            mapControl1.MouseWheelZoomType = GMap.NET.MouseWheelZoomType.MousePositionAndCenter;
            mapControl1.Name = "mapControl1";
            mapControl1.PolygonsEnabled = false;
            mapControl1.RetryLoadTile = 0;
            mapControl1.RoutesEnabled = false;
            mapControl1.ShowTileGridLines = false;
            mapControl1.Size = new Size(580, 461);
            mapControl1.TabIndex = 0;
            mapControl1.Zoom = 8;
            mapControl1.MouseDoubleClick += mapControl1_MouseDoubleClick;
            mapControl1.MouseDown += mapControl1_MouseDown;
            mapControl1.OnMapZoomChanged += mapControl1_OnMapZoomChanged;
            // 
            // panel1
            // 
            panel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            panel1.BackColor = SystemColors.GradientInactiveCaption;
            panel1.BorderStyle = BorderStyle.FixedSingle;
            panel1.Controls.Add(mapSourceCombo);
            panel1.Controls.Add(findButton);
            panel1.Controls.Add(findBox);
            panel1.Controls.Add(imageButton);
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(612, 44);
            panel1.TabIndex = 11;
            // 
            // mapSourceCombo
            // 
            mapSourceCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            mapSourceCombo.FormattingEnabled = true;
            mapSourceCombo.Location = new Point(6, 13);
            mapSourceCombo.Name = "mapSourceCombo";
            mapSourceCombo.Size = new Size(210, 21);
            mapSourceCombo.TabIndex = 10;
            mapSourceCombo.SelectedIndexChanged += mapSourceCombo_SelectedIndexChanged;
            // 
            // findButton
            // 
            findButton.BackColor = SystemColors.GradientInactiveCaption;
            findButton.FlatStyle = FlatStyle.Popup;
            findButton.ForeColor = Color.Black;
            findButton.Location = new Point(438, 11);
            findButton.Name = "findButton";
            findButton.Size = new Size(75, 23);
            findButton.TabIndex = 9;
            findButton.Text = "Find";
            findButton.UseVisualStyleBackColor = true;
            findButton.Click += findButton_Click;
            // 
            // findBox
            // 
            findBox.Location = new Point(222, 13);
            findBox.Name = "findBox";
            findBox.Size = new Size(210, 20);
            findBox.TabIndex = 0;
            findBox.KeyPress += findBox_KeyPress;
            // 
            // imageButton
            // 
            imageButton.BackColor = SystemColors.GradientInactiveCaption;
            imageButton.FlatStyle = FlatStyle.Popup;
            imageButton.ForeColor = Color.Black;
            imageButton.Location = new Point(519, 11);
            imageButton.Name = "imageButton";
            imageButton.Size = new Size(75, 23);
            imageButton.TabIndex = 8;
            imageButton.Text = "Save...";
            imageButton.UseVisualStyleBackColor = true;
            imageButton.Click += imageButton_Click;
            // 
            // zoomBar
            // 
            zoomBar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            zoomBar.AutoSize = false;
            zoomBar.BackColor = Color.White;
            zoomBar.LargeChange = 1;
            zoomBar.Location = new Point(581, 48);
            zoomBar.Maximum = 17;
            zoomBar.Minimum = 2;
            zoomBar.Name = "zoomBar";
            zoomBar.Orientation = Orientation.Vertical;
            zoomBar.Size = new Size(30, 460);
            zoomBar.TabIndex = 12;
            zoomBar.Value = 2;
            zoomBar.ValueChanged += zoomBar_ValueChanged;
            // 
            // lowerPanel
            // 
            lowerPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lowerPanel.BorderStyle = BorderStyle.FixedSingle;
            lowerPanel.Location = new Point(0, 47);
            lowerPanel.Name = "lowerPanel";
            lowerPanel.Size = new Size(612, 463);
            lowerPanel.TabIndex = 13;
            // 
            // GMapWorkspace
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panel1);
            Controls.Add(mapControl1);
            Controls.Add(zoomBar);
            Controls.Add(lowerPanel);
            Name = "GMapWorkspace";
            Size = new Size(612, 510);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)zoomBar).EndInit();
            ResumeLayout(false);
        }
    }
}
