/*
 * Rewrites firmware packages whose revision is from 2127 up to but not including 2902 and whose
 * file number is 1 to 3, replacing certain entries inside the .tgz with copies embedded in this
 * assembly. CanHandle is the gate. Correct indexes the lookup by file number, and a number outside
 * 1–3 raises KeyNotFoundException, so callers check CanHandle first. Correct builds one replace
 * strategy per table entry, combines them into one strategy, streams the input through a TgzCopier
 * and returns the copied archive as bytes.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ICSharpCode.SharpZipLib.Semaphore;
using RtuAdmin.App.Framework.Files;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Downloading
{
    public class Fw2127UpTo2902CorrectionStrategy
    {
        private const int FromFwRevNumber = 2127;
        private const int UpToFwRevNumber = 2902;
        /// <summary>
        /// Maps a package file number to a table from archive entry path to embedded replacement
        /// name. File 1 also replaces the update binary. Files 2 and 3 share one table that
        /// replaces only the install scripts.
        /// </summary>
        private readonly Dictionary<int, Dictionary<string, string>> _filenameLookup;
        private readonly IFirmwarePackageFilenameParser _filenameParser;
        private readonly ILogger _logger;

        public Fw2127UpTo2902CorrectionStrategy(IFirmwarePackageFilenameParser filenameParser, ILogger logger)
        {
            _filenameParser = filenameParser;
            _logger = logger;

            Dictionary<string, string> file1Lookup = new Dictionary<string, string>
                                                     {
                                                         {"./postinstall.sh", "postinstall1.sh"},
                                                         {"./preinstall.sh", "preinstall1.sh"},
                                                         {"./usr/kingfisher/sbin/update", "update"}
                                                     };
            Dictionary<string, string> file2to3Lookup = new Dictionary<string, string>
                                                        {
                                                            {"./postinstall.sh", "postinstall2.sh"},
                                                            {"./preinstall.sh", "preinstall2.sh"}
                                                        };
            _filenameLookup = new Dictionary<int, Dictionary<string, string>>
                              {
                                  {1, file1Lookup},
                                  {2, file2to3Lookup},
                                  {3, file2to3Lookup}
                              };
        }

        public bool CanHandle(string filename)
        {
            var descriptor = _filenameParser.Parse(filename);
            // For example, fw2500_1.tgz gives revision 2500 and file 1, so it passes. fw2902_1.tgz
            // fails the upper bound. fw2500.tgz fails because its missing file number parses as 0.
            return descriptor.FwRevision >= FromFwRevNumber && 
                descriptor.FwRevision < UpToFwRevNumber && 
                descriptor.FileNumber > 0 &&
                descriptor.FileNumber < 4;
        }

        public byte[] Correct(string filename, byte[] content)
        {
            _logger.Info("Correcting file '{0}'.", filename);
            var descriptor = _filenameParser.Parse(filename);
            var filenameReplacementLookup = _filenameLookup[descriptor.FileNumber];
            var replacementStrategies = new List<ITarEntryReadStrategy>();
            foreach (var lookupEntry in filenameReplacementLookup)
            {
                replacementStrategies.Add(GetReplaceFileStrategy(lookupEntry.Key, lookupEntry.Value));
            }

            var copyStrategy = new AggregatingTarFileReadStrategy(replacementStrategies.ToArray());
            var copier = new TgzCopier(copyStrategy, _logger);
            
            // The input bytes are wrapped in a memory stream, and both streams are disposed once
            // the output has been copied into a new array.
            using (var tgzStream = new MemoryStream(content))
            {
                using (var outputStream = copier.CopyFromTgz(tgzStream))
                {
                    var outputBytes = new byte[outputStream.Length];
                    // Rewinds the returned stream before reading so the array is filled from the
                    // start of the archive, wherever the copier left the position.
                    outputStream.Position = 0;
                    outputStream.Read(outputBytes, 0, outputBytes.Length);
                    return outputBytes;
                }
            }
        }

        private ITarEntryReadStrategy GetReplaceFileStrategy(string targetFilename, string replacementFilename)
        {
            // A resource name is the Assets namespace prefix plus the replacement filename. Each
            // resource is read fully into memory when its strategy is built.
            var assemblyResource = string.Format("RtuAdmin.App.Downloading.Assets.{0}", replacementFilename);
            var file = new EmbeddedResourceFile(GetType().Assembly, assemblyResource, replacementFilename);
            return new ReplaceTarFileStrategy(targetFilename, file.ReadAllBytes());
        }
    }
}
