/*
 * Rewrites the slot, card, channel and offset fields of DNP3 parameter strings through a nested
 * migrator that holds the caller's array. Fields 1 to 3 are fixed for BO points and field 1 for
 * AO, CO, BC, AI and BI; any other type is rebuilt unchanged. Modules saved before 3.8.9, or
 * matched by IsUnmigrated031001, are migrated.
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
	public partial class Migrator000520Dnp3ChannelOffsetFormat : MigrateDnp3ParamatersStringsBase, IDatabaseMigrator
	{
		public Migrator000520Dnp3ChannelOffsetFormat(string projectPath, IReport report, ILogger logger) : base(projectPath, report, logger.GetChild("000520"))
		{
		}

		#region IDatabaseMigrator Members

		public string Description
		{
			get { return "DNP3 <Slot>:<Channel>:<Offset> formating."; }
		}

		public SchemaVersion ToVersion
		{
			get { return new SchemaVersion(0, 5, 20); }
		}

		#endregion

		internal override string MigrateParametersString(string name, string[] values, bool channelOffsetFormat, DataType dataType, string type, DataDirection direction, int processorSlotId,
									   MigratingProjectConnection projectDatabaseConnection,
									   OleDbConnection isagrafDatabaseConnection)
		{
			// Joined before the migrator runs, because it holds the same array and changes it in
			// place.
			string origSlotCardChOffset = string.Join(",", values);
			var fixer = new Dnp3SlotCardChannelOffsetFormatMigrator(values, channelOffsetFormat, Logger);
			string refSlotCardChOffset = fixer.Migrate(type);
			if (!origSlotCardChOffset.Equals(refSlotCardChOffset, StringComparison.InvariantCulture))
			{
				Logger.Trace("Migrated {0} DNP3 parameters from '{1}' to '{2}'.", name, origSlotCardChOffset, refSlotCardChOffset);
			}

			return refSlotCardChOffset;

		}

		/// <summary>
		/// Unlike the 0.5.10 migrator, this check does not exclude 3.8.8.
		/// </summary>
		protected override bool ModuleRequiresMigration(string moduleIsaGrafFolderName, MigratingProjectConnection conn)
		{
			var version = conn.GetSavedByVersion();
			return version < new AppVersion(3, 8, 9) || IsUnmigrated031001(moduleIsaGrafFolderName, version);

		}

		private partial class Dnp3SlotCardChannelOffsetFormatMigrator
		{
			const string NoMapping = "-1:-1:-1";

			private readonly bool _channelOffsetFormat;
			private readonly ILogger _logger;
			/// <summary>
			/// The caller's array, not a copy, so changes made through it are visible to the
			/// caller.
			/// </summary>
			private readonly string[] _values;

			public Dnp3SlotCardChannelOffsetFormatMigrator(string[] values, bool channelOffsetFormat, ILogger logger)
			{
				_values = values;
				_channelOffsetFormat = channelOffsetFormat;
				_logger = logger;

			}

			public string Migrate(string pointType)
			{
				switch(pointType)
				{
					case "BO":
						FixSlotCardChannelOffset(1);
						FixSlotCardChannelOffset(2);
						FixSlotCardChannelOffset(3);
						break;
					case "AO":
					case "CO":
					case "BC":
					case "AI":
					case "BI":
						FixSlotCardChannelOffset(1);
						break;
				}

				return RebuildParamString();
			}


			/// <summary>
			/// Unlike string.Join, TrimEnd drops every trailing comma, so empty trailing fields
			/// vanish: {'a','',''} gives 'a' rather than 'a,,'.
			/// </summary>
			private string RebuildParamString()
			{
				var param = "";
				foreach(var value in _values)
				{
					param += value + ",";
				}

				param = param.TrimEnd(',');
				return param;
			}
		}
	}
}
