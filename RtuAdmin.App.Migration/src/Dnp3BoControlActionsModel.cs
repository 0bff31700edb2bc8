/*
 * Wraps an integer of DNP3 binary output control action flags and reads bit fields from it: bit 5
 * for close, bit 4 for trip, bits 2 and 3 for latch on/off, and bits 0 and 1 for pulse on/off. The
 * implicit int conversion returns the flags, including any edits made through the setters.
 */
namespace RtuAdmin.App.Migration
{
    public class Dnp3BoControlActionsModel
    {
        private const int CloseMask = 32;
        private const int TripMask = 16;

        private int _flags;

        /// <summary>Read included flags</summary>
        /// <param name="flags">int</param>
        public Dnp3BoControlActionsModel(int flags)
        {
            _flags = flags;
        }

        public bool Close
        {
            get { return !((_flags & CloseMask) == 0); }
        }

        public int LatchOnOffBits
        {
            get
            {
                return (_flags & 0xC) >> 2;
            }
            set
            {
                // Clears bits 2 and 3, then ORs in value shifted left by two. For example, flags
                // 0x31 with value 2 gives 0x39. The value is not masked, so only 0 to 3 stays
                // inside the field.
                _flags = _flags & ~0xC | (value << 2);
            }
        }

        public int PulseOnOffBits
        {
            get
            {
                return _flags & 0x3;
            }
            set
            {
                // Works the same way on bits 0 and 1. For example, flags 0x33 with value 1 gives
                // 0x31.
                _flags = _flags & ~0x3 | value;
            }
        }

        public bool Trip
        {
            get { return !((_flags & TripMask) == 0); }
        }

        public static implicit operator int(Dnp3BoControlActionsModel actions)
        {
            return actions._flags;
        }
    }
}
