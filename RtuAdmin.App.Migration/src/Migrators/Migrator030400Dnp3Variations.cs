/*
 * Corrects the DNP3 static and event variations in each parameter string against those allowed for
 * the point type and data type, and for BC points does the same for the frozen static and frozen
 * event variations. A non-zero variation that is not allowed becomes the first allowed one, or 0
 * if none are allowed. When the class or frozen class is 0, the matching event variation is forced
 * to 0 without checking the list. Every module is migrated.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Utilities;
using RtuAdmin.Dictionary;
using RtuAdmin.Dictionary.DNP3;

namespace RtuAdmin.App.Migration.Migrators
{
	public class Migrator030400Dnp3Variations : MigrateDnp3ParamatersStringsBase, IDatabaseMigrator
	{
		/// <summary>
		/// These factories are built once and reused for every parameter string this migrator
		/// handles.
		/// </summary>
		private readonly Dnp3AvailableEventVariationsFactory _availableEventVariationsFactory;
		private readonly Dnp3AvailableStaticVariationsFactory _availableStaticVariationsFactory;
		private readonly Dnp3AvailableFrozEventVariationsFactory _availableFrozEventVariationsFactory;
		private readonly Dnp3AvailableFrozStaticVariationsFactory _availableFrozStaticVariationsFactory;

		public Migrator030400Dnp3Variations(string projectPath, IReport report, ILogger logger)
			: base(projectPath, report, logger.GetChild("030400"))
		{
			_availableEventVariationsFactory = new Dnp3AvailableEventVariationsFactory();
			_availableStaticVariationsFactory = new Dnp3AvailableStaticVariationsFactory();
			_availableFrozEventVariationsFactory = new Dnp3AvailableFrozEventVariationsFactory();
			_availableFrozStaticVariationsFactory = new Dnp3AvailableFrozStaticVariationsFactory();
		}

		public string Description
		{
			get { return "Correct DNP3 default variations."; }
		}

		public SchemaVersion ToVersion
		{
			get { return new SchemaVersion(3, 4, 0); }
		}

		internal override string MigrateParametersString(string name, string[] values, bool channelOffsetFormat, DataType dataType, string type, DataDirection direction, int processorSlotId,
									   MigratingProjectConnection projectDatabaseConnection,
									   OleDbConnection isagrafDatabaseConnection)
		{
			string origParameterString = string.Join(",", values);

			// Single-field strings and FC points are returned before any factory is consulted.
			if (values.Length == 1 || type == "FC")
			{
				return origParameterString;
			}

			// Copied into lists so CheckVariation can use Contains and take the first entry.
			var availableStaticVariations = new List<int>(_availableStaticVariationsFactory.Create(type, dataType));
			var availableEventVariations = new List<int>(_availableEventVariationsFactory.Create(type, dataType));

			int staticClass = GetClass(values);
			int staticVariation = GetStaticVariation(values);
			int eventVariation = GetEventVariation(values);

			// The static variation is checked whatever the class.
			SetStaticVariation(values, CheckVariation(availableStaticVariations, staticVariation, name, "static"));

			if (staticClass == 0)
			{
				// With class 0, the event variation is cleared only if it is set, so an existing 0
				// causes no log entry.
				if (eventVariation != 0)
				{
					SetEventVariation(values, "0");
					Logger.Debug("Set '{0}' DNP3 variable event variation to 'None' as class 0 (None) is selected.", name);
				}
			}
			else
			{
				SetEventVariation(values, CheckVariation(availableEventVariations, eventVariation, name, "event"));
			}
			

			// Frozen fields are read and corrected only for BC points.
			if (type == "BC")
			{
				var availableFrozStaticVariations = new List<int>(_availableFrozStaticVariationsFactory.Create(type, dataType));
				var availableFrozEventVariations = new List<int>(_availableFrozEventVariationsFactory.Create(type, dataType));

				int frozClass = GetFrozClass(values);
				int frozStaticVariation = GetFrozStaticVariation(values);
				int frozEventVariation = GetFrozEventVariation(values);

				SetFrozStaticVariation(values, CheckVariation(availableFrozStaticVariations, frozStaticVariation, name, "frozen static"));

				if (frozClass == 0)
				{
					if (frozEventVariation != 0)
					{
						SetFrozEventVariation(values, "0");
						Logger.Debug("Set '{0}' DNP3 variable frozen event variation to 'None' as frozen class 0 (None) is selected.", name);
					}
				}
				else
				{
					SetFrozEventVariation(values, CheckVariation(availableFrozEventVariations, frozEventVariation, name, "frozen event"));
				}
			}

			string newParameterString = string.Join(",", values);
			if(!origParameterString.Equals(newParameterString, StringComparison.InvariantCulture))
			{
				Logger.Trace("Migrated {0} DNP3 parameters from '{1}' to '{2}'.", name, origParameterString, newParameterString);
			}

			return newParameterString;
		}

		/// <summary>
		/// Zero and any listed value are kept; otherwise the first listed value wins. With allowed
		/// {1, 2}, 5 gives '1', 2 gives '2' and 0 gives '0'. With an empty list, 5 gives '0'.
		/// </summary>
		private string CheckVariation(IList<int> availableVariations, int variationNumber, string name, string variationType)
		{
			if (!availableVariations.Contains(variationNumber) && variationNumber != 0)
			{
				var variation = availableVariations.Count > 0 ? availableVariations[0] : 0;
				Logger.Trace("Set DNP3 variable '{0}''s {1} variation 'None'.", name, variationType);
				return variation.ToString();
			}

			return variationNumber.ToString();
		}

		protected override bool ModuleRequiresMigration(string moduleIsaGrafFolderName, MigratingProjectConnection conn)
		{
			return true;
		}
	}
}
