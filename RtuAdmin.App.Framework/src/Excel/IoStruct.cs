/*
 * A mutable value type of public fields; a default instance has every int at 0 and IoType null.
 */
namespace RtuAdmin.App.Framework.Excel
{
    public struct IoStruct
    {
        public int Card;
        public int CardClose;
        public int CardTrip;
        public int Channel;
        public int ChannelClose;
        public int ChannelTrip;
        public string IoType;
        public int Slot;
        public int SlotClose;
        public int SlotTrip;
    }
}
