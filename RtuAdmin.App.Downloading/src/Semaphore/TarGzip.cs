using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace ICSharpCode.SharpZipLib.Semaphore
{
    /// <summary>
    /// Packs a folder into a tar.gz archive and unpacks one into a folder.
    /// </summary>
    public static class TarGzip
    {
        /// <summary>
        /// Writes every file under sourceFolder into destinationFolder\tgzFilename, with entry names
        /// relative to the folder ("./usr/config/rtu.txt"). A name with no extension gets ".tgz".
        /// The archive itself is left out when it is written inside sourceFolder.
        /// </summary>
        public static bool DoTarGZip(string destinationFolder, string tgzFilename, string sourceFolder)
        {
            if (!Path.HasExtension(tgzFilename))
            {
                tgzFilename += ".tgz";
            }
            var tgzPath = Path.GetFullPath(Path.Combine(destinationFolder, tgzFilename));
            try
            {
                using (var file = File.Create(tgzPath))
                using (var gzip = new GZipOutputStream(file))
                using (var tar = new TarOutputStream(gzip, Encoding.UTF8))
                {
                    AddFolder(tar, sourceFolder, ".", tgzPath);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Extracts every entry of the tar.gz file into destinationFolder.
        /// </summary>
        public static bool DoUntarGZip(string tgzFilePath, string destinationFolder)
        {
            try
            {
                Directory.CreateDirectory(destinationFolder);
                using (var file = File.OpenRead(tgzFilePath))
                using (var gzip = new GZipInputStream(file))
                using (var tar = TarArchive.CreateInputTarArchive(gzip, Encoding.UTF8))
                {
                    tar.ExtractContents(destinationFolder);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void AddFolder(TarOutputStream tar, string folder, string entryFolder, string tgzPath)
        {
            foreach (var filePath in Directory.GetFiles(folder))
            {
                if (string.Equals(Path.GetFullPath(filePath), tgzPath, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                var entry = TarEntry.CreateEntryFromFile(filePath);
                entry.Name = entryFolder + "/" + Path.GetFileName(filePath);
                tar.PutNextEntry(entry);
                using (var content = File.OpenRead(filePath))
                {
                    content.CopyTo(tar);
                }
                tar.CloseEntry();
            }
            foreach (var subFolder in Directory.GetDirectories(folder))
            {
                AddFolder(tar, subFolder, entryFolder + "/" + Path.GetFileName(subFolder), tgzPath);
            }
        }
    }
}
