/*
 * A Settings collection stored in a plain text file of key=value lines. Read clears the collection
 * and parses each line; Write replaces the file with a '#' comment header, the keys in sorted
 * order and a closing comment line, so reading a written file skips the header and footer and
 * restores the pairs.
 */
using System;
using System.IO;

namespace RtuAdmin.App.Utilities
{
    public class SettingsFile:Settings
    {
        public string Path;
        public string Title;

        public SettingsFile(string title, string path) 
        {
            Title = title;
            Path = path;            
        }

        public SettingsFile(string title, string path, Settings parentSettings) : base(parentSettings)
        {
            Title = title;
            Path = path;            
        }

        public virtual void Read()
        {
            // Clearing first means keys removed from the file do not survive a re-read.
            Clear();

            StreamReader myReader = File.OpenText(Path);


            while (!myReader.EndOfStream)
            {
                string l = myReader.ReadLine();
                ParseLine(l);
            }

            myReader.Close();
        }

        public virtual void Write()
        {
            if (Path == null || Path.Length == 0)
            {
                throw new Exception("Empty Path");
            }

            try
            {
                if (File.Exists(Path))
                {
                    File.Delete(Path);
                }

                StreamWriter myWriter = File.CreateText(Path);

                myWriter.WriteLine("###############################################");
                myWriter.WriteLine("# " + Path);
                // The timestamp line uses the local short date and time formats.
                myWriter.WriteLine("# "+DateTime.Now.ToLocalTime().ToShortDateString()+", "+DateTime.Now.ToLocalTime().ToShortTimeString());
                myWriter.WriteLine("#");
                myWriter.WriteLine("# " + Title);
                myWriter.WriteLine("#");
                myWriter.WriteLine("###############################################");
                myWriter.WriteLine();

                int nKeys = Keys.Count;

                string[] keys;
                keys = new string[nKeys];

                int c = 0;
                foreach (string key in Keys)
                {
                    keys[c] = key;
                    c++;
                }

                Array.Sort(keys);

                c = 0;
                while (c < nKeys)
                {
                    // The "????" placeholder is written for any key whose lookup finds no value.
                    string v = Get(keys[c], "????");
                    myWriter.WriteLine(keys[c] + "=" + v);

                    c++;
                }

                myWriter.WriteLine("# end.");
                
                myWriter.Close();



            }
            catch (Exception e)
            {
                throw e;
            }
        }

        protected void ParseLine(string line)
        {
            string s = line.Trim();

            // Lines starting with '#' or '/' are comments, which covers the header and footer
            // Write produces.
            if (s.StartsWith("#") || s.StartsWith("/"))
            {
                return;
            }

            int equals = s.IndexOf('=');
            // Skips lines with no '=', an '=' at the start (empty key) or as the last character
            // (empty value); "name = Foo" gives key "name" and value "Foo".
            if (equals < 1 || equals >= s.Length - 1)
            {
                return;
            }

            string k = s.Substring(0, equals).Trim();
            string v = s.Substring(equals + 1).Trim();

            // A repeated key keeps its first value from the file.
            if (k.Length > 0 && !ContainsKey(k))
            {
                Add(k, v);
            }
        }
    }


}
