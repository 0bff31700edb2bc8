/*
 * Describes Kf protocol variables: any format is accepted, and their group is the dataset's Kf
 * group, or 0 when no dataset is given.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.Framework.Protocols;

namespace RtuAdmin.App.Protocols
{
	public class KfVariableInfo : ProtocolVariableInfo
	{
    public KfVariableInfo(string name, string prefix, int typeLen, ProtocolTypeVarInfo[] types)
      : base(name, prefix, typeLen, types, new AlwaysValidFormatValidator())
		{
		}


		public override int GetGroupId(IIsaGrafDataSet dataset)
		{
			int groupId = 0;
			if (dataset != null) {
				groupId = dataset.Groups.KfGroup;
			}
			return groupId;
		}

		}
}
