/*
 * Builds a variable number of counter rows inside a group box and forwards clearing requests to a
 * Kingfisher protocol object. Init supplies that protocol object, a point offset and a slot, and
 * it must be called before any button is clicked. The rows are created by assigning
 * NumLineControls, and SetCounter later fills in a row's value and enables it. A row's button
 * click becomes a SendIOValues call that writes a single zero-valued point.
 */
namespace RtuAdmin.App.DiagControls
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using global::Zalnemex.Protocols.Kf.Kingfisher;
	using global::Zalnemex.Protocols.Kf.KFPackets;

        public class DiagCounterControl : UserControl
        {
                private KfInitialiser _kfInit;

                private CounterLineControl[] _lineControls;

                private int _offset;

                private int _slot;

		private readonly IContainer components;
		private GroupBox groupBox;
		private Label label3;

                public DiagCounterControl()
                {
                        InitializeComponent();
                }

		public int NumLineControls
		{
			get
			{
				if (_lineControls == null)
				{
					return 0;
				}
				return _lineControls.Length;
			}
			set
			{
				// Only 1 to 19 rows are accepted; any other value leaves the existing rows
				// unchanged.
				if ((value > 0) && (value < 20))
				{
					//remove any existing controls
					if (_lineControls != null)
					{
						foreach (CounterLineControl c in _lineControls)
						{
							if (c != null)
							{
								c.Parent.Controls.Remove(c);
							}
						}
					}
					_lineControls = new CounterLineControl[value];
					for (int i = 0; i < value; i++)
					{
						_lineControls[i] = new CounterLineControl();
						_lineControls[i].Counter = i + 1;
						// Rows are spaced 32 pixels apart starting at y=41, so the third row (i=2)
						// sits at y=105.
						_lineControls[i].Location = new System.Drawing.Point(20, 41 + (i * 32));
						//Disable the controls until we get values from IP.
						_lineControls[i].Enabled = false;
						groupBox.Controls.Add(_lineControls[i]);
						_lineControls[i].CounterButton.Click += CounterButton_click;
					}
				}
			}
		}

                public void CounterButton_click(object sender, System.EventArgs e)
                {
                        Button b = (Button)sender;
                        // Depends on the button text having the "Counter n" form set by
                        // CounterLineControl.Counter. A name given through SetCounterName that is
                        // not in this form makes TryParse leave counter at 0.
                        string s = b.Text.Substring(8);
                        int counter = 0;
                        int.TryParse(s, out counter);
                        IOPoint ioPoint = new IOPoint
                        {
                                Value = 0,
                                sec = 0,
                                msec = 0,
                                flags = 0,
                                type = 1
                        };

                        List<IOPoint> points = new List<IOPoint>();
                        points.Add(ioPoint);

                        // The slot is split by 16. For example, slot 35 sends 2 and 3, and with
                        // offset 10 a click on Counter 3 targets index 12.
                        _kfInit.KFProt.SendIOValues(_slot / 16, _slot % 16, _offset + (counter - 1), 1, points);
                }

		public void Init(KfInitialiser kfInit, int offset, int slot)
		{
			_kfInit = kfInit;
			_offset = offset;
			_slot = slot;
		}

                public void SetCounter(int line, int value)
                {
                        // The line index is zero-based. NumLineControls must have been set first,
                        // because _lineControls is null until then.
                        if ((_lineControls.Length > line) && (_lineControls[line] != null))
                        {
                                _lineControls[line].Count = value;
                                _lineControls[line].Enabled = true;
                        }
                }

                public void SetCounterName(string name, int index)
                {
			// Renaming changes the button text, which CounterButton_click parses to find the
			// counter number.
			if ((index < _lineControls.Length) && (index >= 0))
			{
				_lineControls[index].CounterName = name;
			}
                }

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
			this.groupBox = new GroupBox();
			this.label3 = new Label();
			this.groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox
			// 
			this.groupBox.Controls.Add(this.label3);
			this.groupBox.Dock = DockStyle.Fill;
			this.groupBox.Location = new Point(0, 0);
			this.groupBox.Margin = new Padding(0);
			this.groupBox.Name = "groupBox";
			this.groupBox.Padding = new Padding(0);
			this.groupBox.Size = new Size(487, 336);
			this.groupBox.TabIndex = 0;
			this.groupBox.TabStop = false;
			this.groupBox.Text = "Counters";
			// 
			// label3
			// 
			this.label3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new Point(373, 25);
			this.label3.Margin = new Padding(4, 0, 4, 0);
			this.label3.Name = "label3";
			this.label3.Size = new Size(80, 26);
			this.label3.TabIndex = 2;
			this.label3.Text = "Count";
			this.label3.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// DiagCounterControl
			// 
			this.AutoScaleDimensions = new SizeF(8F, 16F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.groupBox);
			this.Margin = new Padding(4, 4, 4, 4);
			this.Name = "DiagCounterControl";
			this.Size = new Size(487, 336);
			this.groupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
        }
}
