using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace RtuAdmin.App.EventLog
{
    /// <summary>
    /// Shows every column of one event log row; the Up and Down buttons ask the owner to move the
    /// selection to the previous or next event.
    /// </summary>
    public class EventLogMsgView : Form
    {
        private readonly TextBox _text;

        public EventLogMsgView()
        {
            Text = "Event";
            Size = new Size(360, 300);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.CenterParent;

            _text = new TextBox {Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical};
            var buttons = new FlowLayoutPanel {Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft};
            var closeButton = new Button {Text = "Close"};
            var downButton = new Button {Text = "Down"};
            var upButton = new Button {Text = "Up"};
            closeButton.Click += (sender, e) => Close();
            downButton.Click += (sender, e) => OnEventLogScroll(false);
            upButton.Click += (sender, e) => OnEventLogScroll(true);
            buttons.Controls.Add(closeButton);
            buttons.Controls.Add(downButton);
            buttons.Controls.Add(upButton);
            Controls.Add(_text);
            Controls.Add(buttons);
        }

        public event EventHandler<EventLogScrollEventArgs> EventLogScroll;

        /// <summary>
        /// The row shown: each visible column as "header: value" on its own line.
        /// </summary>
        public DataGridViewRow Event
        {
            set
            {
                var text = new StringBuilder();
                if (value != null && value.DataGridView != null)
                {
                    foreach (DataGridViewCell cell in value.Cells)
                    {
                        var column = value.DataGridView.Columns[cell.ColumnIndex];
                        if (column.Visible && !string.IsNullOrEmpty(column.HeaderText) && !(cell.Value is Image))
                        {
                            text.AppendLine(column.HeaderText + ": " + cell.FormattedValue);
                        }
                    }
                }

                _text.Text = text.ToString();
            }
        }

        private void OnEventLogScroll(bool up)
        {
            var handler = EventLogScroll;
            if (handler != null)
            {
                handler(this, new EventLogScrollEventArgs {Up = up});
            }
        }
    }
}
