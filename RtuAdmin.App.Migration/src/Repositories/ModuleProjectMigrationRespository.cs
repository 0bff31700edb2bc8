/*
 * Writes one row to the ProjectHistory table through the session given at construction. Add builds
 * the description with string.Format, stamps the current UTC time, and reads the user, domain and
 * machine names, each defaulting to "n/a". Every value has its single quotes doubled before it is
 * spliced into the insert statement run by DoCommand.
 */
using System;
using System.Globalization;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Migration.Repositories
{
	public class ModuleProjectMigrationRespository
	{
		/// <summary>
		/// Fixed layout, e.g. 2024-03-05 14:07:09; it is formatted with the invariant culture, so
		/// separators and calendar do not follow the current culture.
		/// </summary>
		public const string UtcDateTimeFormat = "yyyy-MM-dd HH:mm:ss";
		private readonly IDatabaseSession _session;
		public ModuleProjectMigrationRespository(IDatabaseSession session)
		{
			_session = session;
		}
		public void Add(string format, params object[] args)
		{
			string utcDateTime = DateTime.UtcNow.ToString(UtcDateTimeFormat, CultureInfo.InvariantCulture);
			string description = string.Format(format, args);
			string userName = "n/a";
			string domain = "n/a";
			string machine = "n/a";
			// Values read before an exception keep their real text, and later ones stay "n/a".
			try
			{
				userName = Environment.UserName;
				domain = Environment.UserDomainName;
				machine = Environment.MachineName;
			}
			catch (Exception)
			{
			}
			string sql = string.Format(
				"insert into ProjectHistory (UtcDateTime, Description, UserName, UserDomainName, MachineName) values('{0}', '{1}', '{2}', '{3}', '{4}')",
				EscapeSqlLiteral(utcDateTime), EscapeSqlLiteral(description), EscapeSqlLiteral(userName), EscapeSqlLiteral(domain), EscapeSqlLiteral(machine));
			_session.DoCommand(sql);
		}
		private static string EscapeSqlLiteral(string value)
		{
			// Doubling quotes turns it's into it''s, which SQL reads back as it's inside the
			// literal.
			return value == null ? null : value.Replace("'", "''");
		}
	}
}
