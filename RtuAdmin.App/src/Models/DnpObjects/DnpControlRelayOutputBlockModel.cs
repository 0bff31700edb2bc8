/*
 * Unpacks an integer of control bits into five boolean properties in the constructor, and the
 * implicit int conversion packs them back at the same bit positions, so a round trip keeps bits 0
 * through 4 and drops any other bits.
 */
using System;

namespace RtuAdmin.App.Models.DnpObjects
{
    public class DnpControlRelayOutputBlockModel
    {
        [Flags]
        private enum ControlFlags
        {
            None = 0x0,
            PulseOn = 1 << 0,
            PulseOff = 1 << 1,
            LatchOn = 1 << 2,
            LatchOff = 1 << 3,
            PairedOperation = 1 << 4,
            Reserved = 1 << 5,
        }

        public DnpControlRelayOutputBlockModel(int controlFlags)
        {
            // The cast accepts any integer; bits outside the tested flags are simply ignored.
            var flags = (ControlFlags)controlFlags;

            PulseOn = GetFlagState(ControlFlags.PulseOn, flags);
            PulseOff = GetFlagState(ControlFlags.PulseOff, flags);
            LatchOn = GetFlagState(ControlFlags.LatchOn, flags);
            LatchOff = GetFlagState(ControlFlags.LatchOff, flags);
            PairedOperation = GetFlagState(ControlFlags.PairedOperation, flags);
        }

        public bool LatchOff { get; set; }

        public bool LatchOn { get; set; }

        public bool PairedOperation { get; set; }

        public bool PulseOff { get; set; }

        public bool PulseOn { get; set; }

        private bool GetFlagState(ControlFlags flag, ControlFlags controlFlags)
        {
            // True only when every bit of flag is set; for these single-bit flags, input 5 yields
            // PulseOn and LatchOn.
            return (controlFlags & flag) == flag;
        }

        public static implicit operator int(DnpControlRelayOutputBlockModel crob)
        {
            // Shift amounts must match the enum values; PulseOn and LatchOff true gives 1 | 8 = 9.
            return (crob.PulseOn ? 1 << 0 : 0) 
                | (crob.PulseOff ? 1 << 1 : 0) 
                | (crob.LatchOn ? 1 << 2 : 0) 
                | (crob.LatchOff ? 1 << 3 : 0)
                | (crob.PairedOperation ? 1 << 4 : 0);
        }
    }
}
