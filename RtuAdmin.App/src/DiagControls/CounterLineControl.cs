/*
 * Draws one counter row: a button labelled "Counter n" and a framed label showing the current
 * count. Clicks on the button do nothing here; an owning control reaches the button through
 * CounterButton and attaches its own handler.
 */
namespace RtuAdmin.App.DiagControls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

        public class CounterLineControl : UserControl
        {
                private readonly ToolTip _tip = new ToolTip();

		private readonly IContainer components;
		private Label countLabel;
		private Button counterButton;

                public CounterLineControl()
                {
                        InitializeComponent();
                        // Uses CounterButton, so it must come after InitializeComponent has
                        // created the button.
                        _tip.SetToolTip(CounterButton, "Click to clear counter");
                }

		public int Count
		{
			set
			{
				// Writes the text only when it changes, so repeated identical updates do not
				// trigger a redraw.
				if (countLabel.Text != value.ToString())
				{
					countLabel.Text = value.ToString();
				}
			}
		}

		public int Counter
		{
			set
			{
				// For example, 3 gives "Counter 3". DiagCounterControl recovers the number by
				// cutting off the first 8 characters of this text.
				string strButtonText = "Counter " + value;
				CounterName = strButtonText;
			}
		}

		public Button CounterButton
		{
			get
			{
				return counterButton;
			}
		}

		public string CounterName
		{
			set
			{
				counterButton.Text = value;
			}
		}

		#region Events
		private void CounterLineControl_Paint(object sender, PaintEventArgs e)
		{
			Pen p = new Pen(Brushes.LightGray);
			// The rectangle (260,2, 60x19) sits one pixel outside countLabel (261,3, 58x17), which
			// draws a frame around the count.
			e.Graphics.DrawRectangle(p, 260, 2, 60, 19);
		}

                private void counterButton_Click(object sender, EventArgs e)
                {
                }

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.countLabel = new Label();
			this.counterButton = new Button();
			this.SuspendLayout();
			// 
			// countLabel
			// 
			this.countLabel.BackColor = SystemColors.ControlLightLight;
			this.countLabel.Location = new Point(261, 3);
			this.countLabel.Name = "countLabel";
			this.countLabel.Size = new Size(58, 17);
			this.countLabel.TabIndex = 2;
			this.countLabel.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// counterButton
			// 
			this.counterButton.Location = new Point(0, 0);
			this.counterButton.Name = "counterButton";
			this.counterButton.Size = new Size(75, 23);
			this.counterButton.TabIndex = 3;
			this.counterButton.Text = "Counter 1";
			this.counterButton.UseVisualStyleBackColor = true;
			this.counterButton.Click += new EventHandler(this.counterButton_Click);
			// 
			// CounterLineControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.counterButton);
			this.Controls.Add(this.countLabel);
			this.Name = "CounterLineControl";
			this.Size = new Size(340, 24);
			this.Paint += new PaintEventHandler(this.CounterLineControl_Paint);
			this.ResumeLayout(false);
		}
	}
}
