using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;

namespace RtuAdmin.App.Workspaces
{
    /// <summary>
    /// Base of the security and backup panes: a title, a list of items and a row of buttons bound
    /// to the project's commands.
    /// </summary>
    public class ListPane : UserControl
    {
        private readonly FlowLayoutPanel _buttons;

        protected ListPane(string title, params string[] columns)
        {
            BackColor = SystemColors.Window;
            List = new ListView
            {
                Dock = DockStyle.Fill,
                View = View.Details,
                FullRowSelect = true,
                HideSelection = false,
                MultiSelect = true
            };
            foreach (string column in columns)
            {
                List.Columns.Add(column, 160);
            }
            List.DoubleClick += (s, e) => OnItemActivated(SelectedTags.FirstOrDefault());
            _buttons = new FlowLayoutPanel {Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.LeftToRight};
            var titleLabel = new Label
            {
                Text = title,
                Dock = DockStyle.Top,
                Height = 28,
                Font = new Font(Font.FontFamily, 11, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft
            };
            Controls.Add(List);
            Controls.Add(_buttons);
            Controls.Add(titleLabel);
        }

        protected ListView List { get; private set; }

        protected IEnumerable<object> SelectedTags => List.SelectedItems.Cast<ListViewItem>().Select(x => x.Tag);

        /// <summary>
        /// Adds a button that runs the command, with the selected items (or the given parameter)
        /// as its parameter; it is enabled while the command can run.
        /// </summary>
        protected Button AddButton(string text, ICommand command, Func<object> parameter)
        {
            var button = new Button {Text = text, AutoSize = true};
            button.Click += (s, e) =>
            {
                if (command.CanExecute(parameter()))
                {
                    command.Execute(parameter());
                    Reload();
                }
            };
            EventHandler update = (s, e) => button.Enabled = command.CanExecute(parameter());
            command.CanExecuteChanged += update;
            List.SelectedIndexChanged += update;
            update(null, null);
            _buttons.Controls.Add(button);
            return button;
        }

        protected void SetItems<T>(IEnumerable<T> items, Func<T, string[]> columns)
        {
            List.BeginUpdate();
            List.Items.Clear();
            foreach (T item in items)
            {
                List.Items.Add(new ListViewItem(columns(item)) {Tag = item});
            }
            List.EndUpdate();
        }

        /// <summary>
        /// Fills the list again.
        /// </summary>
        public virtual void Reload()
        {
        }

        protected virtual void OnItemActivated(object item)
        {
        }
    }
}
