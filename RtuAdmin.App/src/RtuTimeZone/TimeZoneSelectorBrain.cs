/*
 * Fills a combo box with time zones and copies the choice to and from a time zone store, matching
 * entries by id. Load must run first, because StoreSelected and SelectStored cast combo items to
 * TimeZoneInfo. When a stored id is not in the list, a custom zone is built from the stored offset
 * and added, so that choice can still be shown.
 */
using System;
using System.Windows.Forms;


namespace RtuAdmin.App.RtuTimeZone
{
    public class TimeZoneSelectorBrain
    {
        /// <summary>
        /// Load adds the unspecified entry before any system zone, which puts it at this index.
        /// </summary>
        public const int UnspecifiedTimeZoneIndex = 0;

        private readonly ComboBox _comboBox;
        private readonly ITimeZoneStore _timeZoneStore;

        public TimeZoneSelectorBrain(ComboBox comboBox, ITimeZoneStore timeZoneStore)
        {
            _comboBox = comboBox;
            _timeZoneStore = timeZoneStore;
        }

        public void Load()
        {
            // Selecting it here makes it the default until SelectStored runs.
            CreateTimezoneAndAppendToComboBoxAndSelectIt(TimeZoneIdioms.UnspecifiedTimeZoneId, TimeSpan.Zero, "unspecified time zone");

            var items = _comboBox.Items;

            foreach (var timeZoneInfo in TimeZoneInfo.GetSystemTimeZones())
            {
                items.Add(timeZoneInfo);
            }
        }

        public void StoreSelected()
        {
            var selectedTimeZoneInfo = (TimeZoneInfo)_comboBox.SelectedItem;
            _timeZoneStore.TimeZoneId = selectedTimeZoneInfo.Id;
            // Only the base offset is stored, with no daylight saving; for example, +09:30 is
            // stored as 570.
            _timeZoneStore.MinutesTimeZoneIsAfterUtc = (int)selectedTimeZoneInfo.BaseUtcOffset.TotalMinutes;
        }

        public void SelectStored()
        {
            var id = _timeZoneStore.TimeZoneId;
            var items = _comboBox.Items;

            // Linear search by id, and the first match is selected.
            for (var index = 0; index < items.Count; index++)
            {
                var timeZoneInfo = (TimeZoneInfo) items[index];
                if (timeZoneInfo.Id == id)
                {
                    _comboBox.SelectedIndex = index;
                    return;
                }
            }

            // Not found so is new or has changed.
            // Add as a new one.

            if (id == null)
            {
                // A null stored id falls back to the unspecified entry instead of adding a custom
                // zone.
                _comboBox.SelectedIndex = UnspecifiedTimeZoneIndex;
                return;
            }
            // Example: a stored value of 330 gives a 5 hour 30 minute offset, which is used both
            // for the tag and for the custom zone.
            var baseUtcOffsetMinutes = TimeSpan.FromMinutes(_timeZoneStore.MinutesTimeZoneIsAfterUtc);
            var tag = TimeZoneIdioms.TimeZoneTag(baseUtcOffsetMinutes);
            var displayName = tag + " " + id;

            CreateTimezoneAndAppendToComboBoxAndSelectIt(id, baseUtcOffsetMinutes, displayName);
        }

        private void CreateTimezoneAndAppendToComboBoxAndSelectIt(string id, TimeSpan baseUtcOffset, string displayName)
        {
            // The zone is built with an empty standard display name and no adjustment rules.
            var timeZoneInfo = TimeZoneInfo.CreateCustomTimeZone(id, baseUtcOffset, displayName, "");

            var items = _comboBox.Items;
            items.Add(timeZoneInfo);

            // The new item is always last, so Count - 1 selects it.
            _comboBox.SelectedIndex = items.Count - 1;
        }
    }
}
