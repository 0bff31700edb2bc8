/*
 * Builds the captions for grouped grid rows: the group's value is read as a group id and looked up
 * in a group table shared by all instances.
 */
using OutlookStyleControls;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Isagraf;

namespace RtuAdmin.App.Isagraf
{
    public class OutlookgGridGroupGroup : OutlookgGridDefaultGroup
    {
        /// <summary>
        /// Static, so the table given to the most recent GroupTable constructor call is used by
        /// every instance, including ones made by the parameterless constructor or by Clone.
        /// </summary>
        private static GroupTable _groups;

        public OutlookgGridGroupGroup()
        {
        }

        public OutlookgGridGroupGroup(GroupTable groups)
        {
            _groups = groups;
        }

        public override string Text
        {
            get
            {
                int groupId = (int)Value;
                string groupName = _groups.GetSingleTextLine(groupId);
                if (string.IsNullOrEmpty(groupName))
                    groupName = _groups.GetName(groupId);

                // A count of 1 gives "(1 item)" and any other count, such as 3, gives "(3 items)".
                return string.Format("Group: {0} ({1})", groupName, itemCount == 1 ? "1 item" : itemCount + " items");
            }

            set { text = value; }
        }

        public override object Clone()
        {
            return new OutlookgGridGroupGroup
            {
                column = column,
                val = val,
                collapsed = collapsed,
                text = text,
                height = height
            };
        }
    }
}
