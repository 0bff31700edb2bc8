/*
 * Collects module info entries. The indexer returns null past the end, and Module is the first
 * entry, or null when the list is empty.
 */
using System.Collections.Generic;

namespace Zalnemex.Protocols.Kf.KFPackets
{
	public class KFReqModuleInfoEventArgs : KFResponseEventArgs
	{
		public List<ModuleInfoData> ModulesData = new List<ModuleInfoData>();
		public ModuleInfoData this[int index]
		{
			get
			{
				return (ModulesData.Count > index) ? ModulesData[index] : null;
			}
		}
		public ModuleInfoData Module
		{
			get
			{
				return this[0];
			}
		}

		public void AddModule(ModuleInfoData module)
		{
			ModulesData.Add(module);
		}

	}
}
