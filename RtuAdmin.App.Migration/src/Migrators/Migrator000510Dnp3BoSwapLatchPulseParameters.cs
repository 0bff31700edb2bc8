/*
 * Swaps the latch and pulse bit groups in the control-actions field of DNP3 BO parameter strings
 * when the card address has exactly two colon-separated parts. Other point types come back
 * re-joined but unchanged. ModuleRequiresMigration limits the rewrite to modules picked by
 * saved-by version.
 */
using System;
using System.Data.OleDb;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Utilities;
using RtuAdmin.Dictionary;

namespace RtuAdmin.App.Migration.Migrators
{
	public class Migrator000510Dnp3BoSwapLatchPulseParameters : MigrateDnp3ParamatersStringsBase, IDatabaseMigrator
	{
		const int ControlActionsParamFieldIndex = 4;
		const int NormalSlotCardAddressFieldIndex = 3;

		public Migrator000510Dnp3BoSwapLatchPulseParameters(string projectPath, IReport report, ILogger logger)
			:base(projectPath, report, logger.GetChild("000510"))
		{
		}

		#region IDatabaseMigrator Members

		public string Description
		{
			get { return "Swap DNP3 BO latch/pulse parameters."; }
		}

		public SchemaVersion ToVersion
		{
			get { return new SchemaVersion(0, 5, 10); }
		}

		#endregion

		internal override string MigrateParametersString(string name, string[] values, bool channelOffsetFormat,
														 DataType dataType, string pointType, DataDirection direction,
														 int processorSlotId,
														 MigratingProjectConnection projectDatabaseConnection,
														 OleDbConnection isagrafDatabaseConnection)
		{
			string originalParams = string.Join(",", values);
			string migratedParams = string.Join(",", values);

			if(pointType == "BO")
			{
				// int.Parse throws on a non-numeric field, and an array shorter than five fields
				// throws IndexOutOfRangeException.
				var fullOnOffModel = new Dnp3BoControlActionsModel(int.Parse(values[ControlActionsParamFieldIndex]));
				string cardAddress = values[NormalSlotCardAddressFieldIndex];
				// '2:5' splits into two parts and is swapped; '2:5:1' splits into three and keeps
				// its bits.
				bool normalCommsUnit = cardAddress.Split(':').Length == 2;

				if (normalCommsUnit)
				{
					// The copy keeps the original latch bits, which the next line overwrites
					// before the pulse bits are set from them.
					Dnp3BoControlActionsModel tempOnOffModel = new Dnp3BoControlActionsModel(fullOnOffModel);
					fullOnOffModel.LatchOnOffBits = tempOnOffModel.PulseOnOffBits;
					fullOnOffModel.PulseOnOffBits = tempOnOffModel.LatchOnOffBits;
				}

				// Writes into the caller's array, so later users of values see the migrated field.
				values[ControlActionsParamFieldIndex] = ((int)fullOnOffModel).ToString();
				migratedParams = string.Join(",", values);

				if(!originalParams.Equals(migratedParams, StringComparison.InvariantCulture))
				{
					Logger.Trace("Migrated {0} DNP3 parameters from '{1}' to '{2}'.", name, originalParams, migratedParams);
				}
			}

			return migratedParams;
		}

		protected override bool ModuleRequiresMigration(string moduleIsaGrafFolderName, MigratingProjectConnection conn)
		{
			// && binds before ||, so for example 3.8.7 migrates, while 3.9.0 migrates only if
			// IsUnmigrated031001 returns true.
			var version = conn.GetSavedByVersion();
			// This clause excludes modules saved by 3.8.8, whatever the build number.
			// Modules saved before 3.8.9, or matched by IsUnmigrated031001, get migrated.
			return  !version.Equals(new AppVersion(3, 8, 8)) && version < new AppVersion(3,8,9)	|| IsUnmigrated031001(moduleIsaGrafFolderName, version);
		}
	}
}
