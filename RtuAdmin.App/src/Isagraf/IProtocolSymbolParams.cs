/*
 * Base contract for per-protocol symbol parameters. It covers description and var type, the mapped
 * IO symbol with its slot, card, channel and offset, and separate card and channel values for trip
 * and close. It also holds a parameter string, a RefDefType and the symbol itself. Load and Save
 * take and return nothing, so implementers act on their own state.
 */
using System.Windows.Forms;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.ProjectTree;
using RtuAdmin.Dictionary;

namespace RtuAdmin.App.Isagraf
{
    public interface IProtocolSymbolParams
    {
        string Description { get; }
        ToolboxIoSymbol Mapping { get; set; }
        int Offset { get; set; }
        string ParamString { get; set; }
        int RefDefType { get; set; }
        int SlotCard { get; set; }
        IToolboxSymbol Symbol { get; set; }
        string VarType { get; }

        int Card
        {
            get;
            set;
        }

        int Channel
        {
            get;
            set;
        }

        int Slot
        {
            get;
            set;
        }

        int CardClose { get; set; }
        int CardTrip { get; set; }
        int ChannelClose { get; set; }

        int ChannelTrip { get; set; }



        void Load();
        void Save();
    }
}
