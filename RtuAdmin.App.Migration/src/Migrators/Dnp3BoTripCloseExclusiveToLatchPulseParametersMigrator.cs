/*
 * Rewrites the control-actions field of a DNP3 point's parameter list for BO points and joins all
 * values back with commas; other point types pass through unchanged. The array given to the
 * constructor is modified in place.
 */
namespace RtuAdmin.App.Migration.Migrators
{
    /// <summary>
    /// Converts TRIP/CLOSE exclusive options to LatchPulse
    /// </summary>
    public class Dnp3BoTripCloseExclusiveToLatchPulseParametersMigrator
    {
        const int CloseMask = 0x20;
        const int ControlActionsParamIndex = 4;
        const int TripMask = 0x10;
        readonly string[] _values;

        public Dnp3BoTripCloseExclusiveToLatchPulseParametersMigrator( string[] values )
        {
            _values = values;
        }

        public string Migrate( string pointType )
        {
            if ( pointType == "BO" )
            {
                FixBOControlActions();
            }
            return string.Join( ",", _values );
        }
        

        /// <summary>
        /// When bit 0x10 or 0x20 is set together with any other bit, both of those bits are
        /// cleared. For example, 0x13 becomes 0x03, while 0x10 alone or 0x03 alone is left
        /// unchanged. Field 4 must hold an integer, or int.Parse throws.
        /// </summary>
        void FixBOControlActions()
        {
            int controlActions = 0;
            controlActions = int.Parse( _values[ ControlActionsParamIndex ] ); // Get the existing value.

            int normalOnly = controlActions & ~( TripMask | CloseMask );
            int exclusive = controlActions & ( CloseMask | TripMask );

            if ( exclusive != 0 && normalOnly != 0 )
            {
                // The user already enabled the normal value (which is sufficient); include that.
                controlActions = normalOnly;
            }

            _values[ ControlActionsParamIndex ] = controlActions.ToString();
        }
    }
}
