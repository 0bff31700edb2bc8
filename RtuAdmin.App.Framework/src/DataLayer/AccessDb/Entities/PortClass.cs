/*
 * Reads port metadata from a table keyed by the integer value of a port type. The port-type
 * overloads select the first row whose PortType matches and pass it to the row overloads, which
 * return a fallback ("???" or NotSpecified) when the row is null.
 */
using System.Data;
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Entities
{
	public class PortClass
	{
		private readonly IToolboxBranding _branding;
		private readonly DataTable _dtPortClass;

		public PortClass(DataTable dtPortClass, IToolboxBranding branding)
		{
			_dtPortClass = dtPortClass;
			_branding = branding;
		}

		public PortCategory GetCategory(RTUPortType portType)
		{
			DataRow row = GetPortRow(portType);
			return GetCategory(row);
		}

		public PortCategory GetCategory(DataRow row)
		{
			var category = PortCategory.NotSpecified;

			if (row != null)
			{
				// The Category column must hold a boxed int; any other stored type, DBNull
				// included, fails this cast.
				var tmp = (int)row["Category"];
				category = (PortCategory)tmp;
			}

			return category;
		}

		public string GetPortName(RTUPortType portType)
		{
			var name = "???";

			var selectStr = "PortType = " + (int)portType;
			DataRow[] rows = _dtPortClass.Select(selectStr);
			if (rows.Length > 0)
			{
				name = GetPortName(rows[0]);
			}

			return name;
		}

		public string GetPortName(DataRow row)
		{
			var name = "???";
			var portType = RTUPortType.NOT_SPECIFIED;

			if (row != null)
			{
				name = row["Name"].ToString();
				portType = (RTUPortType)(int)row["PortType"];
			}

			// Only the text before the first " -" is replaced: "Serial - COM1" with brand "X"
			// becomes "X - COM1", and a name without " -" stays as read.
			var brandedName = _branding.GetPort(portType);
			if (brandedName != null)
			{
				var index = name.IndexOf(" -");
				if (index >= 0)
				{
					name = brandedName + name.Substring(index);
				}
			}

			return name;
		}

		public DataRow GetPortRow(RTUPortType portType)
		{
			var selectStr = "PortType = " + (int)portType;
			var rows = _dtPortClass.Select(selectStr);
			if (rows.Length > 0)
			{
				return rows[0];
			}
			return null;
		}

		public string GetDescription(DataRow row)
		{
			var description = "???";

			if (row != null)
			{
				description = row["Description"].ToString();
			}

			return description;
		}
	}
}
