using System;
using System.IO;
using System.Text;

namespace Zalnemex.Utilities
{
    /// <summary>
    /// File and folder helpers. Paths may use '\' or '/' as separator.
    /// </summary>
    public static class FileUtil
    {
        private static readonly char[] Separators = {'\\', '/'};
        private static readonly char[] UnsafeFilenameChars = {'\\', '/', ':', '*', '?', '"', '<', '>', '|'};

        /// <summary>
        /// The folder that holds the file or folder, without a trailing separator.
        /// </summary>
        public static string GetParent(string path)
        {
            string trimmed = path.TrimEnd(Separators);
            int index = trimmed.LastIndexOfAny(Separators);
            return index < 0 ? "" : trimmed.Substring(0, index);
        }

        /// <summary>
        /// The last part of the path, with its extension.
        /// </summary>
        public static string GetFilename(string path)
        {
            string trimmed = path.TrimEnd(Separators);
            return trimmed.Substring(trimmed.LastIndexOfAny(Separators) + 1);
        }

        /// <summary>
        /// The file name without its extension, e.g. "COM_01" for "c:\res\COM_01.SF".
        /// </summary>
        public static string GetNameFromPath(string path)
        {
            string filename = GetFilename(path);
            int dot = filename.LastIndexOf('.');
            return dot < 0 ? filename : filename.Substring(0, dot);
        }

        /// <summary>
        /// The files beside the given file that share its name, whatever their extension (the file
        /// itself included).
        /// </summary>
        public static string[] GetSisterFiles(string path)
        {
            string folder = GetParent(path);
            return Directory.GetFiles(folder.Length == 0 ? "." : folder, GetNameFromPath(path) + ".*");
        }

        /// <summary>
        /// The name with each character that a file name may not hold replaced by '_'.
        /// </summary>
        public static string GetSafeFilename(string name)
        {
            var safe = new StringBuilder(name.Length);
            foreach (char c in name)
                safe.Append(c < ' ' || Array.IndexOf(UnsafeFilenameChars, c) >= 0 ? '_' : c);
            return safe.ToString();
        }

        /// <summary>
        /// The path itself when nothing exists there, else the path with the first number from 1
        /// up that gives a free path.
        /// </summary>
        public static string UniquePath(string path)
        {
            string trimmed = path.TrimEnd(Separators);
            string unique = trimmed;
            for (int i = 1; File.Exists(unique) || Directory.Exists(unique); i++)
                unique = trimmed + i;
            return unique;
        }

        /// <summary>
        /// A name made of baseName and the first number from 1 up that names nothing in the
        /// folder, e.g. "Updater3".
        /// </summary>
        public static string UniqueFilename(string baseName, string folder)
        {
            for (int i = 1; ; i++)
            {
                string name = baseName + i;
                string path = Path.Combine(folder, name);
                if (!File.Exists(path) && !Directory.Exists(path))
                    return name;
            }
        }

        /// <summary>
        /// Deletes the files of the folder that match the pattern (e.g. "*.ERR"). Files that can't
        /// be deleted are left.
        /// </summary>
        public static void DeleteFiles(string folder, string pattern)
        {
            if (!Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder, pattern))
            {
                try
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        /// <summary>
        /// Deletes the folder and everything in it. True when the folder no longer exists.
        /// </summary>
        public static bool DeleteFolder(string folder)
        {
            try
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the files in the folder, and with includeSubfolders also its subfolders.
        /// </summary>
        public static void EmptyFolder(string folder, bool includeSubfolders = false)
        {
            DeleteFiles(folder, "*");
            if (includeSubfolders && Directory.Exists(folder))
            {
                foreach (string subFolder in Directory.GetDirectories(folder))
                    DeleteFolder(subFolder);
            }
        }

        /// <summary>
        /// Copies the folder with all its files and subfolders, overwriting files of the same name.
        /// True when everything was copied.
        /// </summary>
        public static bool CopyDirectory(string source, string destination)
        {
            try
            {
                Directory.CreateDirectory(destination);
                foreach (string file in Directory.GetFiles(source))
                    File.Copy(file, Path.Combine(destination, Path.GetFileName(file)), true);
                bool copied = true;
                foreach (string subFolder in Directory.GetDirectories(source))
                    copied &= CopyDirectory(subFolder, Path.Combine(destination, Path.GetFileName(subFolder)));
                return copied;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Seconds since 1 January 1970 (UTC).
        /// </summary>
        public static int GetTimeInSecondsNow()
        {
            return (int) (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }
}
