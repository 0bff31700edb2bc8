using System.Collections.Generic;

namespace RtuAdmin.App.Migration.Migrators
{
    /// <summary>
    /// Moves an unused backstate mapping into the Trip or Close optionally mapped Backstate. 
    /// </summary>
    public class Dnp3BoTripCloseMappingMigrator
    {
        const int CloseMask = 0x20;
        const int CloseParamIndex = 0x7;
        const int ControlActionsParamIndex = 0x4;
        const string NoMapping = "-1:-1:-1";
        const int NormalParamIndex = 0x3;
        const int TripMask = 0x10;
        const int TripParamIndex = 0x6;

        /// <summary>
        /// The values are copied, so the caller's array is left unchanged.
        /// </summary>
        public string Migrate( string[] values, string pointType )
        {
            List< string > migratedValues = new List< string >(values);

            if ( pointType == "BO" )
            {
                FixTripCloseMapping(migratedValues);
            }

            return string.Join(",", migratedValues.ToArray());
        }
        
        /// <summary>
        /// Pads 6 or 7 entries up to 8 with NoMapping, so that indexes 6 and 7 exist. A 6-entry
        /// list gets two additions.
        /// </summary>
        void FixTripCloseMapping(IList<string> values)
        {
            if (values.Count == 6)
            { // Old format - There where only two back states.
                values.Add(NoMapping);
            }
            if (values.Count == 7)
            { // 2nd old format - There where two back states and an unused mapping.
                values.Add(NoMapping);
            }

            int controlActions = int.Parse(values[ControlActionsParamIndex]);
            FixTripCloseMapping(values, controlActions, TripMask, TripParamIndex);
            FixTripCloseMapping(values, controlActions, CloseMask, CloseParamIndex);
        }

        /// <summary>
        /// When the action bit is set and its slot is unused, the normal mapping at index 3 moves
        /// there and index 3 is cleared. Trip runs first, so if both bits are set and both slots
        /// are unused, only trip gets the mapping and close stays "-1:-1:-1".
        /// </summary>
        void FixTripCloseMapping(IList<string> values, int controlActions, int mask, int tripCloseParamIndex)
        {
            if ((controlActions & mask) > 0)
            {
                if (values[tripCloseParamIndex] == NoMapping)
                { // The Trip/Close mapping hasn't been used.
                    values[tripCloseParamIndex] = values[NormalParamIndex];
                    values[NormalParamIndex] = NoMapping;
                }
            }
        }
    }
}
