/*
 * Orders component rows by SlotNumber descending, then ComponentNumber descending, then Name
 * ascending with the culture-sensitive string CompareTo. Any exception, such as a missing column,
 * DBNull or wrong type, makes the two rows compare equal.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace RtuAdmin.App
{
    public class ComponentRowComparer : IComparer<DataRow>
    {
        public int Compare(DataRow x,
                           DataRow y)
        {
            try
            {
                var slotX = (int)x["SlotNumber"];
                var slotY = (int)y["SlotNumber"];

                if (slotX != slotY)
                {
                    // Subtracting x from y gives descending order: slots 2 and 5 return 3, so slot
                    // 5 sorts first.
                    return slotY - slotX;
                }

                var componentTypeX = (int) x["ComponentNumber"];
                var componentTypeY = (int) y["ComponentNumber"];

                if (componentTypeX != componentTypeY)
                {
                    return componentTypeY - componentTypeX;
                }

                var name1 = (string) x["Name"];
                var name2 = (string) y["Name"];
                return name1.CompareTo(name2);
            }
            catch (Exception)
            {
            }

            return 0;
        }
    }
}
