/*
 * Describes Modbus protocol variables. Any format is accepted, and the group is the dataset's
 * Modbus group, or 0 without a dataset. IsThisProtocol first takes the base match and then narrows
 * it by data type, so a symbol the base rejects is never accepted.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Isagraf;
using RtuAdmin.Framework.Protocols;

namespace RtuAdmin.App.Protocols
{
	public class ModbusVariableInfo : ProtocolVariableInfo
	{
    public ModbusVariableInfo(string name, string prefix, int typeLen, ProtocolTypeVarInfo[] types)
      : base(name, prefix, typeLen, types, new AlwaysValidFormatValidator())
		{
		}

		public override int GetGroupId(IIsaGrafDataSet dataset)
		{
			int groupId = 0;
			if (dataset != null) {
				groupId = dataset.Groups.ModbusGroup;
			}
			return groupId;
		}

    public override bool IsThisProtocol(IIsaGrafSymbolRow symbol)
    {
      bool result = base.IsThisProtocol(symbol);

      if (result) {
        if (symbol.IsIoSymbol) {
          // IO symbols qualify only when their type is the dataset's IoPoint_B, IoPoint_D or
          // IoPoint_R.
          result = (symbol.RefDefType == symbol.IsaDataSet.IoPoint_B) || (symbol.RefDefType == symbol.IsaDataSet.IoPoint_D) || (symbol.RefDefType == symbol.IsaDataSet.IoPoint_R);
        }
        else {
          // Non-IO symbols qualify only with type code 1 or 3.
          result = (symbol.RefDefType == 1 /*bool*/) || (symbol.RefDefType == 3 /*real*/);
        }
      }
      return result;
    }

    public override bool IsThisProtocol(IToolboxSymbol symbol, IsaGrafIoSymbol ioSym)
    {
      bool result = base.IsThisProtocol(symbol);

      if (result) {
        // In this overload a symbol counts as IO when an IO symbol is passed in, not because of a
        // flag on the symbol itself.
        if (ioSym == null) {
          result = (symbol.RefDefType == 1 /*bool*/) || (symbol.RefDefType == 3 /*real*/);
        }
        else {
          result = (symbol.RefDefType == symbol.IsaDataSet.IoPoint_B) || (symbol.RefDefType == symbol.IsaDataSet.IoPoint_D) || (symbol.RefDefType == symbol.IsaDataSet.IoPoint_R);
        }
      }
      return result;
    }

  }
}
