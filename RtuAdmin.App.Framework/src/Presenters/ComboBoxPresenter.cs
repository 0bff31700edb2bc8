/*
 * Fills a WinForms ComboBox from integer keys and their texts, and reports selection changes
 * through a callback. With no keys available, the box is disabled and holds only a placeholder
 * item, which HasItems and SelectedValue treat as empty. Notifications start detached: the
 * callback runs only after ResumeNotifications, and only while real items are present.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.Presenters
{
    public class ComboBoxPresenter
    {
        private readonly ComboBox _comboBox;
        /// <summary>
        /// Placeholder shown when no keys are available; HasItems recognises it by reference, not
        /// by its int.MinValue value.
        /// </summary>
        private readonly ComboboxItem _emptyItem;
        private readonly ILogger _logger;
        private readonly Action _onChange;
        private IDictionary<int, string> _items;

        public ComboBoxPresenter(ComboBox comboBox, Action onChange, string emptyText, ILogger logger)
        {
            _comboBox = comboBox;
            _onChange = onChange;
            _logger = logger.GetChild(string.Format("ComboBox.{0}", comboBox.Name));
            _items = new Dictionary<int, string>();
            _emptyItem = new ComboboxItem
                         {
                             Value = int.MinValue,
                             Text = emptyText
                         };
        }

        /// <summary>
        /// Returns 0 while the placeholder is shown.
        /// </summary>
        public int SelectedValue
        {
            get
            {
                if (!HasItems)
                {
                    return 0;
                }
                return ((ComboboxItem)_comboBox.SelectedItem).Value;
            }
        }

        /// <summary>
        /// Reads Items[0], so it throws until Load has put at least one item in the box. The !=
        /// compares references, because ComboboxItem defines no operator.
        /// </summary>
        public bool HasItems
        {
            get { return _comboBox.Items[0] != _emptyItem; }
        }

        public bool Visible
        {
            get { return _comboBox.Visible; }
            set { _comboBox.Visible = value; }
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (HasItems)
            {
                _onChange();
            }
        }

        public void SuspendNotifications()
        {
            _comboBox.SelectedIndexChanged -= OnSelectedIndexChanged;
        }

        /// <summary>
        /// Each call adds one more subscription, so two calls without a Suspend between them run
        /// the callback twice per change.
        /// </summary>
        public void ResumeNotifications()
        {
            _comboBox.SelectedIndexChanged += OnSelectedIndexChanged;
        }

        /// <summary>
        /// Texts come from items, and a key missing there throws KeyNotFoundException, which is
        /// caught and logged, leaving the box partly filled. Load does not detach notifications
        /// itself, so callers can wrap it in SuspendNotifications and ResumeNotifications.
        /// </summary>
        public void Load(int current,
                         int[] available,
                         IDictionary<int, string> items)
        {
            try
            {
                _items = items;

                _comboBox.Items.Clear();

                _comboBox.Enabled = available.Length > 0;

                foreach (var v in available)
                {
                    _comboBox.Items.Add(new ComboboxItem
                                        {
                                            Value = v,
                                            Text = _items[v]
                                        });
                }

                if (available.Length == 0)
                {
                    _comboBox.Items.Add(_emptyItem);
                    _comboBox.SelectedItem = _emptyItem;
                }
                else
                {
                    // A new item is assigned, not one from the list; the box finds the listed
                    // entry through the overridden Equals on Value and Text.
                    _comboBox.SelectedItem = new ComboboxItem
                                             {
                                                 Value = current,
                                                 Text = _items[current]
                                             };
                }
            }
            catch (Exception e)
            {
                _logger.ErrorException("Exception while loading combo box.", e);
            }
        }

        private class ComboboxItem
        {
            public int Value { get; set; }

            public string Text { get; set; }

            private bool Equals(ComboboxItem other)
            {
                return Value == other.Value && string.Equals(Text, other.Text);
            }

            /// <summary>
            /// Hashes Value and Text, the fields Equals compares; unchecked lets the multiplication
            /// wrap on overflow.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    return (Value*397) ^ (Text != null
                                              ? Text.GetHashCode()
                                              : 0);
                }
            }

            /// <summary>
            /// The ComboBox shows this text for the item.
            /// </summary>
            public override string ToString()
            {
                return Text;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                {
                    return false;
                }
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }
                if (obj.GetType() != GetType())
                {
                    return false;
                }
                return Equals((ComboboxItem)obj);
            }
        }
    }
}
