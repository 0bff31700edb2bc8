using System.IO;
using System.Linq;
using System.Text;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Utilities;
using Zalnemex.Security;

namespace RtuAdmin.App
{
    /// <summary>
    /// The default project's database ships as its SQL script ("Default Project.sql" beside the
    /// "Default Project" folder). At first use the script is run through the project database
    /// code into the folder's project file, and the folder gets the default (unsecured) policy file
    /// and the (empty) ISaGRAF folder of the RTUs' ISaGRAF projects that every project has. The
    /// ISaGRAF template project ("Default ISaGRAF\ISaGRAF_Project.sql") ships the same way.
    /// </summary>
    public static class DefaultProjectDatabase
    {
        /// <summary>
        /// Makes the folder's project file from the script, its policy file and ISaGRAF folder when
        /// they are not there yet, and gives back the folder.
        /// </summary>
        public static string EnsureCreated(string folder, string projectFile)
        {
            string scriptPath = folder + ".sql";
            string policyPath = Path.Combine(folder, "data.1.1");
            if (File.Exists(scriptPath))
            {
                Directory.CreateDirectory(Path.Combine(folder, "ISaGRAF"));
                if (!File.Exists(policyPath))
                {
                    new DefaultPolicyFileWriter(new UserPasswordKeyAlgorithm(new PasswordKeyAlgorithm()).GetNullHash()).Write(policyPath);
                }
            }
            return EnsureDatabase(folder, projectFile);
        }

        /// <summary>
        /// Makes the folder's database file from the script beside the folder ("folder.sql") when
        /// it is not there yet, and gives back the folder.
        /// </summary>
        public static string EnsureDatabase(string folder, string databaseFile)
        {
            string dbPath = Path.Combine(folder, databaseFile);
            string scriptPath = folder + ".sql";
            if (File.Exists(dbPath) || !File.Exists(scriptPath))
            {
                return folder;
            }

            Directory.CreateDirectory(folder);
            string partPath = dbPath + ".part";
            File.WriteAllBytes(partPath, new byte[0]);
            using (var session = DbUtil.GetConnection(partPath))
            {
                foreach (string statement in Statements(File.ReadAllLines(scriptPath)))
                {
                    session.DoCommand(statement);
                }
            }
            File.Move(partPath, dbPath);
            return folder;
        }

        /// <summary>
        /// Each statement of the script ends a line with ';'; lines starting with "--" are notes.
        /// </summary>
        private static string[] Statements(string[] lines)
        {
            var statements = new System.Collections.Generic.List<string>();
            var statement = new StringBuilder();
            foreach (string line in lines.Where(x => !x.TrimStart().StartsWith("--")))
            {
                statement.AppendLine(line);
                if (line.TrimEnd().EndsWith(";"))
                {
                    statements.Add(statement.ToString().Trim().TrimEnd(';'));
                    statement.Clear();
                }
            }
            return statements.ToArray();
        }
    }
}
