/*
 * Describes a protocol variable type by its name, register range and referenced definition name.
 * It can derive child variable names by text substitution and look up the referenced definition's
 * RefDefType in a definition table.
 */
using System;
using RtuAdmin.App.IsaGrafCs;
using System.Data;

namespace RtuAdmin.Framework.Protocols
{
	public class ProtocolTypeVarInfo
    {
        public ProtocolTypeVarInfo(string name, string description,
            int lowRegister, int highRegister, string refDefName)
        {
            Name = name;
            ChildName = null;
            Description = description;
            LowRegister = lowRegister;
            HighRegister = highRegister;
            RefDefName = refDefName;
        }

        public ProtocolTypeVarInfo(string newName, string childName,
            string description, int lowRegister, int highRegister, string refDefName)
        {
            Name = newName;
            ChildName = childName;
            Description = description;
            LowRegister = lowRegister;
            HighRegister = highRegister;
            RefDefName = refDefName;
        }

        public string ChildName;

        public string Description;

        public int HighRegister;

        public int LowRegister;

        public string Name;

        public string RefDefName;

        /// <summary>
        /// Replaces every occurrence of Name in masterName: Name "AI", ChildName "AO" and master
        /// "AI_1" give "AO_1". With a null ChildName, which the first constructor sets, the
        /// occurrences are removed, so the result is "_1".
        /// </summary>
        public string GetChildVarName(string masterName)
        {
            return masterName.Replace(Name, ChildName);
        }

        public bool IsThisType(string name)
        {
            return name.Equals(this.Name);
        }

        /// <summary>
        /// Uses the dataset's TblDefinitionType table as the lookup source.
        /// </summary>
        public int RefDefType(IIsaGrafDataSet isa)
        {
            return RefDefType(isa.TblDefinitionType);
        }

        public int RefDefType(DataTable table)
        {
            // Doubling single quotes keeps RefDefName a single string literal in the filter, and a
            // null name is matched as empty. If no row matches, rows[0] throws.
            DataRow[] rows = table.Select("Name='" + (this.RefDefName ?? string.Empty).Replace("'", "''") + "'");
            return (int)rows[0]["RefDefType"];
        }
	}
}
