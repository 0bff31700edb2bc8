using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App.Common.Controls
{
	/// <summary>
	/// Carries no data.
	/// </summary>
	public class ValueChangedEventArgs
	{
		public ValueChangedEventArgs()
		{
		}
	}

	/// <summary>
	/// Numeric textbox class that only allowes number input and shows error messages (e.g. about max/min) automatically
	/// The layout of the class can be changed by the programmer for better visual integration
	/// </summary>
	public class CustomNumericUpDown : UserControl
	{
		private LabelPositionEnum labelPosition = LabelPositionEnum.Top;
		private ErrorPositionEnum errorPosition;
		private int labelWidth;
		/// <summary>
		/// Starts false. Outside the designer, Initialise clears ErrorText, which turns it true.
		/// </summary>
		private bool valid_;
		/// <summary>
		/// Set in KeyDown and read in KeyPress to swallow the character of a rejected key.
		/// </summary>
		private bool valueClean;

		/// <summary>
		///  Initializes a new instance of numericInputBox
		/// </summary>
		public CustomNumericUpDown()
		{
			InitializeComponent();
			Initialise(null);
		}

		/// <summary>
		/// Initializes a new instance of numericInputBox
		/// </summary>
		/// <param name="label">Label of the element</param>
		public CustomNumericUpDown(string label)
		{
			InitializeComponent();
			Initialise(label);
		}

		/// <summary>
		/// Required Designer variable.
		/// </summary>
		private readonly IContainer components = null;

		private System.Windows.Forms.Label errorText;
		private System.Windows.Forms.Label label;
		private System.Windows.Forms.NumericUpDown upDown;

		/// <summary>
		/// Gets or sets the color in which the error message is displayed
		/// </summary>
		[Category("Custom")]
		[Browsable(true)]
		public Color ErrorColor
		{
			set
			{
				errorText.ForeColor = value;
				relayout();
			}

			get
			{
				return errorText.ForeColor;
			}
		}

		/// <summary>
		/// Gets or sets where the error message should be placed
		/// </summary>
		[Category("Custom")]
		[Browsable(true)]
		public ErrorPositionEnum ErrorPosition
		{
			set
			{
				errorPosition = value;
				relayout();
			}

			get
			{
				return errorPosition;
			}
		}

		/// <summary>
		/// Gets or sets the error message (empty if no error)
		/// </summary>
		[Browsable(false)]
		public string ErrorText
		{
			protected set
			{
				Console.WriteLine("ErrorText <- '" + value + "'");
				// Runs only on a change, so StatusChanged and relayout don't fire for a repeated
				// message.
				if (errorText.Text != value)
				{
					errorText.Text = value;
					// The only valid state is an empty error text.
					Valid = (value == "");
					relayout();
				}
			}

			get
			{
				return errorText.Text;
			}
		}

		/// <summary>
		/// Gets or sets the increment in which the numeric value up/down keys change the value by
		/// </summary>
		[Category("Data")]
		[Browsable(true)]
		public double Increment
		{
			get { return (double)upDown.Increment; }
			set { upDown.Increment = (decimal)value; }
		}

		/// <summary>
		/// Gets or sets the label-the naming label which should describe the input inside the textbox
		/// </summary>
		[Category("Custom")]
		[Browsable(true)]
		public string Label
		{
			set
			{
				label.Text = value;
				// The label auto-sizes, so its width is read after the text is set.
				LabelWidth = label.Width;
				relayout();
			}

			get
			{
				return label.Text;
			}
		}

		/// <summary>
		/// Gets or sets where the label should be placed
		/// </summary>
		[Category("Custom")]
		[Browsable(true)]
		public LabelPositionEnum LabelPosition
		{
			set
			{
				labelPosition = value;
				relayout();
			}

			get
			{
				return labelPosition;
			}
		}

		/// <summary>
		/// Gets or sets the width of the label (may be useful to horizontally align all elements)
		/// </summary>
		[Category("Custom")]
		[Browsable(true)]
		public int LabelWidth
		{
			set
			{
				labelWidth = value;
				label.Width = value;
				relayout();
			}

			get
			{
				return labelWidth;
			}
		}

		/// <summary>
		/// Gets or sets the maximum value of the numeric value up/down
		/// </summary>
		[Category("Data")]
		[Browsable(true)]
		public double Maximum
		{
			get
			{
				return (double)upDown.Maximum;
			}

			set
			{
				// The cast to decimal throws OverflowException for NaN or values outside the
				// decimal range.
				upDown.Maximum = (decimal)value;
			}
		}

		/// <summary>
		/// Gets or sets the minimum value of the numeric value up/down
		/// </summary>
		[Category("Data")]
		[Browsable(true)]
		public double Minimum
		{
			get
			{
				return (double)upDown.Minimum;
			}

			set
			{
				upDown.Minimum = (decimal)value;
			}
		}

		/// <summary>
		/// Gets or sets the width of the input textbox (may be useful to horizontally align all elements)
		/// </summary>
		[Category("Custom")]
		[Browsable(true)]
		public int UpDownWidth
		{
			set
			{
				upDown.Width = value;
				relayout();
			}

			get
			{
				return upDown.Width;
			}
		}

		/// <summary>
		/// Gets a boolean indicating if the textbox has an error
		/// </summary>
		[Browsable(false)]
		public bool Valid
		{
			protected set
			{
				if (valid_ != value)
				{
					valid_ = value;
					if (StatusChanged != null)
						StatusChanged(this);
				}
			}

			get
			{
				return valid_;
			}
		}

		/// <summary>
		/// Gets or sets the value inside the textbox
		/// </summary>
		[Category("Data")]
		[Browsable(true)]
		public double Value
		{
			set
			{
				// NumericUpDown throws ArgumentOutOfRangeException for values outside
				// Minimum..Maximum.
				upDown.Value = (decimal)value;
				relayout();
			}

			get
			{
				return (double)upDown.Value;
			}
		}

		/// <summary>
		/// Initialize the textbox
		/// </summary>
		/// <param name="label">the value the label of the textbox should have at the beginning (may be null)</param>
		private void Initialise(string label)
		{
			// With null, the label keeps its designer text.
			if (label != null)
				Label = label;

			if(LicenseManager.UsageMode != LicenseUsageMode.Designtime)
			  ErrorText = "";

			relayout();
		}

		/// <summary>
		/// Handler which fires every time the value in the numeric value up/down changes
		/// </summary>
		public event EventHandler ValueChanged;

		/// <summary>
		/// Relayouts the elements by the current settings
		/// </summary>
		private void relayout()
		{
			//move input elements
			switch (LabelPosition)
			{
				case LabelPositionEnum.Left:
					upDown.Location = new Point(
						label.Location.X + LabelWidth + 3,
						label.Location.Y);
					break;

				case LabelPositionEnum.Top:
					upDown.Location = new Point(
						label.Location.X + 3,
						label.Location.Y + label.Height + 3);
					break;
			}

			switch (errorPosition)
			{
				case ErrorPositionEnum.Right:
					errorText.Location = new Point(
						upDown.Location.X + upDown.Width + 8,
						upDown.Location.Y);
					break;

				case ErrorPositionEnum.Bottom:
					errorText.Location = new Point(
						upDown.Location.X - 3,
						upDown.Location.Y + upDown.Height + 7);
					break;
			}

			//realign control
			this.Size = new Size(Math.Max(Math.Max(
				label.Location.X + LabelWidth,
				upDown.Location.X + upDown.Width),
				errorText.Location.X + errorText.Width),
				Math.Max(Math.Max(
				label.Location.Y + label.Height,
				upDown.Location.Y + upDown.Height),
				errorText.Location.Y + errorText.Height));
		}

		/// <summary>
		/// Called when a key is pressed in the numeric value up/down
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e">Event arguments (e.g. Which key was pressed)</param>
		private void upDown_KeyDown(object sender, KeyEventArgs e)
		{
			// Minus is rejected only when Minimum >= 0. Decimal point and space are always
			// rejected, so only whole numbers can be typed.
			bool negativ = (Minimum >= 0) ? (e.KeyCode == Keys.OemMinus || e.KeyCode == Keys.Subtract) : false;
			valueClean = !negativ && e.KeyCode != Keys.OemPeriod && e.KeyCode != Keys.Decimal && e.KeyCode != Keys.Space;
		}

		/// <summary>
		/// Called when a key is pressed in the numeric value up/down 
		/// needed to use the KeyDown-event properly
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e">Event arguments (e.g. Which key was pressed)</param>
		private void upDown_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (!valueClean)
				e.Handled = true;
		}

		/// <summary>
		/// Called when a key is released in the numeric value up/down
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e">Event arguments (e.g. Which key was released)</param>
		private void upDown_KeyUp(object sender, KeyEventArgs e)
		{
			// An empty box is an error. A parse failure shows the exception message as the error
			// text.
			if (upDown.Text != "")
			{
				try
				{
					decimal value = decimal.Parse(upDown.Text);
					if (value < upDown.Minimum)
					{
						ErrorText = "Value should not be less than " + upDown.Minimum;
					}
					else if (value > upDown.Maximum)
					{
						ErrorText = "Value should not be greater than " + upDown.Maximum;
					}
					else
						ErrorText = "";
				}
				catch (Exception ex)
				{
					ErrorText = ex.Message;
				}
			}
			else
				ErrorText = "A value must be specified";
		}

		/// <summary>
		/// Called when the value in the numeric value up/down changes
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e">Event arguments</param>
		private void upDown_ValueChanged(object sender, EventArgs e)
		{
			// Any change, from the spin buttons or Value, clears the error before ValueChanged is
			// raised.
			ErrorText = "";

			if (ValueChanged != null)
				ValueChanged(this, e);
		}

		/// <summary>
		/// Delegate used for StatusChanged event
		/// </summary>
		/// <param name="upDown">Which element changed</param>
		public delegate void StatusChangedEventHandler(CustomNumericUpDown upDown);

		/// <summary>
		/// Gets called every time the validity of the value changes
		/// </summary>
		public event StatusChangedEventHandler StatusChanged;

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.upDown = new System.Windows.Forms.NumericUpDown();
			this.label = new System.Windows.Forms.Label();
			this.errorText = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.upDown)).BeginInit();
			this.SuspendLayout();
			// 
			// upDown
			// 
			this.upDown.Location = new System.Drawing.Point(6, 16);
			this.upDown.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
			this.upDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.upDown.Name = "upDown";
			this.upDown.Size = new System.Drawing.Size(90, 20);
			this.upDown.TabIndex = 40;
			this.upDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.upDown.ValueChanged += new System.EventHandler(this.upDown_ValueChanged);
			this.upDown.KeyUp += new System.Windows.Forms.KeyEventHandler(this.upDown_KeyUp);
			this.upDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.upDown_KeyPress);
			this.upDown.KeyDown += new System.Windows.Forms.KeyEventHandler(this.upDown_KeyDown);
			// 
			// label
			// 
			this.label.AutoSize = true;
			this.label.Location = new System.Drawing.Point(3, 0);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(36, 13);
			this.label.TabIndex = 39;
			this.label.Text = "Label:";
			// 
			// errorText
			// 
			this.errorText.AutoSize = true;
			this.errorText.ForeColor = System.Drawing.Color.Red;
			this.errorText.Location = new System.Drawing.Point(3, 39);
			this.errorText.Name = "errorText";
			this.errorText.Size = new System.Drawing.Size(49, 13);
			this.errorText.TabIndex = 41;
			this.errorText.Text = "Error text";
			// 
			// CustomNumericUpDown
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.errorText);
			this.Controls.Add(this.upDown);
			this.Controls.Add(this.label);
			this.Name = "CustomNumericUpDown";
			this.Size = new System.Drawing.Size(123, 64);
			((System.ComponentModel.ISupportInitialize)(this.upDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Indicates where the label sits in relation to the numeric value up/down
		/// </summary>
		public enum LabelPositionEnum
		{
			Left,
			Top
		}

		/// <summary>
		/// Indicates where the error message sits in relation to the numeric value up/down
		/// </summary>
		public enum ErrorPositionEnum
		{
			Right,
			Bottom
		}
	}
}
