/*
 * Holds one RTU address with its fixed pair of phone numbers, built empty, from given values or
 * from a database row; Primary and Secondary are named views of array slots 0 and 1.
 */
namespace RtuAdmin.App
{
    using System;
    using System.Data;

    public class PhoneItem
    {
        public const int NUMPHONES = 2;
        public int Rtu;
        /// <summary>
        /// Slots start null from this initializer; only the parameterless constructor replaces them
        /// with empty strings.
        /// </summary>
        public string[] PhoneNumbers = new string[NUMPHONES];

        public PhoneItem()
        {
            Rtu = 0;
            for (var i = 0; i < NUMPHONES; i++)
            {
                PhoneNumbers[i] = "";
            }
        }

        public PhoneItem(int rtu, string primary, string secondary)
        {
            Rtu = rtu;
            Primary = primary;
            Secondary = secondary;
        }

        /// <summary>
        /// A database null gives address 0 or a null number; the other fields are still read.
        /// </summary>
        public PhoneItem(DataRow row)
        {
            try
            {
                // A missing column throws, and the empty catch below leaves the later fields
                // unread, so their numbers stay null.
                Rtu = row["RTUAddress"] as int? ?? 0;
                Primary = row["PrimaryPhone"] as string;
                Secondary = row["SecondaryPhone"] as string;
            }
            catch (Exception)
            {
            }
        }

        public string Primary
        {
            get => PhoneNumbers[0];
            set => PhoneNumbers[0] = value;
        }

        public string Secondary
        {
            get => PhoneNumbers[1];
            set => PhoneNumbers[1] = value;
        }
    }
}
