/*
 * Cleans DNP3 parameter strings field by field for every module. '-1:-1' becomes the three-part
 * marker, other fields lose trailing '-1' parts beyond the third, and '-1:0:-1' or '-1:-2:-1' are
 * replaced with the marker.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Data.OleDb;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Migration.Exceptions;
using RtuAdmin.App.Utilities;
using RtuAdmin.Dictionary;

#endregion

namespace RtuAdmin.App.Migration.Migrators
{
	public class Migrator000540Dnp3NoMappingCleaning : MigrateDnp3ParamatersStringsBase, IDatabaseMigrator
	{
		private const string NoMapping = "-1:-1:-1";

		private Dnp3NoReferenceValueTrimmer _trimmer;

		public Migrator000540Dnp3NoMappingCleaning(string projectPath, IReport report, ILogger logger)
			: base(projectPath, report, logger.GetChild("000540"))
		{
			_trimmer = new Dnp3NoReferenceValueTrimmer();
		}

		#region IDatabaseMigrator Members

		public string Description
		{
			get { return "DNP3 I/O mapping reference clean-up."; }
		}

		public SchemaVersion ToVersion
		{
			get { return new SchemaVersion(0, 5, 40); }
		}

		#endregion

		internal override string MigrateParametersString(string name, string[] values, bool channelOffsetFormat,
														 DataType dataType, string type, DataDirection direction,
														 int processorSlotId,
														 MigratingProjectConnection projectDatabaseConnection,
														 OleDbConnection isagrafDatabaseConnection)
		{
			// Every field is visited, and plain values such as '5' split into one part and pass
			// through the trimmer unchanged.
			for (int valueIndex = 0; valueIndex < values.Length; valueIndex++)
			{
				if (values[valueIndex].Equals("-1:-1", StringComparison.InvariantCulture))
				{
					values[valueIndex] = NoMapping;
				}
				else
				{
					values[valueIndex] = _trimmer.Trim(values[valueIndex]);
				}
			}

			return string.Join(",", values);
		}

		/// <summary>
		/// Every module is migrated. Rerunning on cleaned strings changes nothing, because the
		/// marker and already trimmed values pass through unchanged.
		/// </summary>
		protected override bool ModuleRequiresMigration(string moduleIsaGrafFolderName, MigratingProjectConnection conn)
		{
			return true;
		}

		#region Nested type: Dnp3NoReferenceValueTrimmer

		public class Dnp3NoReferenceValueTrimmer
		{
			/// <summary>
			/// Trailing '-1' parts are removed only while more than three parts remain:
			/// '2:1:3:-1:-1' gives '2:1:3', '-1:0:-1:-1' becomes '-1:0:-1' and then the marker, and
			/// a three-part value keeps its last '-1'.
			/// </summary>
			public string Trim(string value)
			{
				List<string> splitValue = new List<string>(value.Split(':'));
				if (splitValue.Count > 3)
				{
					while (splitValue.Count > 3 && splitValue[splitValue.Count - 1] == "-1")
					{
						splitValue.RemoveAt(splitValue.Count - 1);
					}

					value = string.Join(":", splitValue.ToArray());
				}

				if(value.Equals("-1:0:-1", StringComparison.InvariantCulture))
				{
					value = NoMapping;
				}

				if(value.Equals("-1:-2:-1", StringComparison.InvariantCulture))
				{
					value = NoMapping;
				}

				return value;
			}
		}

		#endregion
	}
}
