/*
 * Keeps a manifest file in a project folder that records a hash for each project file plus a list
 * of whitelisted folders, and checks files against it. Build runs on the dispatcher thread. It
 * hashes every file outside excluded extensions and whitelisted folders, then rewrites the
 * manifest and carries the whitelist over. Validate re-hashes each recorded, non-whitelisted file
 * and fails on the first mismatch. FolderWhiteListScope lets code write into chosen folders: its
 * first Enter whitelists them, and its last Leave removes them and rebuilds, re-signing the files
 * changed meanwhile. One lock guards manifest reads, builds and the scope counters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using RtuAdmin.App.Framework.Exceptions;
using Zalnemex.Utilities.Logging;


namespace RtuAdmin.App.Framework.Security
{
	/// <summary>
	/// Keeps track of files critical to application security and provides validation checks
	/// </summary>
	public class ProjectManifest : IProjectManifest, IFileSecurityWhitelist
	{
		/// <summary>
		/// Sentinel returned in place of a hash when a file stays unreadable for the whole retry
		/// window; IsValid accepts any signature pair in which either side equals it.
		/// </summary>
		private const string Locked = "xgKltWyTur3sT+EwnOfHCg==";

		#region Constructors
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="hashingAlgorithm">The algorithm to use.</param>
		/// <param name="documentSource"></param>
		/// <param name="basePath">Base path to manifest file.</param>
		/// <param name="dispatcher">UI thread dispatcher, used to prove sequential access - no two threads access this object at the same time</param>
		/// <param name="logger"></param>
		public ProjectManifest(IStreamHashingAlgorithm hashingAlgorithm, IXDocument documentSource, string basePath,
			ISynchronizeInvoke dispatcher, ILogger logger)
		{
			_hashingAlgorithm = hashingAlgorithm;
			_documentSource = documentSource;
			_dispatcher = dispatcher;
			// If basePath names an existing file, its folder is used instead. Normalising removes
			// trailing backslashes, which GetRelativePath and the whitelist prefix tests rely on:
			// 'C:\P\Proj\' becomes 'C:\P\Proj', and 'C:\P\Proj\Data\a.db' then yields 'Data\a.db'.
			_basePath = NormalisePath(File.Exists(basePath) ? Path.GetDirectoryName(basePath) : basePath);
			_logger = logger.GetChild("Manifest");
		}
		#endregion

		#region IxvoRio.Common.Security.IProjectManifest members
		/// <summary>
		/// Returns an object that indicates if/when the application is able to write to project files.
		/// <para>Wrap all code that modifies files critical to application security in a using scope with no exceptions (throwing an exception from any method due to access from creating a manifest will crash WPF.  Pull it out.)</para>
		/// </summary>
		/// <param name="paths">Project project sub-folders paths that are safe modify. Paths can be relative to the project folder, e.g. 'Data' or absolute, e.g. 'C:\Projects\Sandpit\'.</param>
		public IReentrantScope GetWhitelistScope(params string[] paths)
		{
			// The returned scope changes nothing until Enter is called on it.
			return new FolderWhiteListScope(this, _dispatcher, _logger, paths);
		}
	    public bool Validate(Migration.SchemaVersion schemaVersion)
	    {
	        // Projects whose major schema version is below 5 are reported valid without reading
	        // the manifest; major 4, for example, returns true.
	        var should = CanValidate(schemaVersion.Major);
            if (!should)
            {
                return true;
            }
	        return Validate();
	    }

	    public bool Validate()
		{
			lock (_syncRoot)
			{
				try
				{
					// Every failure in this block, including a missing attribute or a security
					// exception from ReadDocument, surfaces as a new RtuAdminSecurityException.
					var document = ReadDocument();
					var whitelist = GetWhitelist(document);
					// Signature elements are found at any depth; a manifest with none validates.
					foreach (XElement fileSignature in document.Root.Descendants("signature"))
					{
					    var filePath = fileSignature.Attribute("name").Value;
					    // Whitelist matching is a case-insensitive folder prefix test, so 'Data'
					    // covers 'Data\x' but not 'Database\x'.
					    if (IsWhiteListed(whitelist, filePath))
					    {
					        continue; // skip file
					    }
					    if (!IsValid(fileSignature))
					    {
					        return false;
					    }
					}
				}
				catch (Exception)
				{
					throw new RtuAdminSecurityException();
				}
			}
			return true;
		}

		public void BuildAndWrite()
		{
			// Build insists on the dispatcher thread, so calls from other threads are marshalled
			// synchronously through Invoke and return after the build.
			if (!_dispatcher.InvokeRequired)
			{
				Build();
				return;
			}
		    _dispatcher.Invoke(new Action(Build), new object[0]);
		}

	    public bool CanValidate(int schemaVersion)
	    {
	        return schemaVersion >= 5;
	    }

	    public void Dispose()
		{
			// Taking and releasing the lock makes Dispose wait for a Validate, Build or document
			// read holding it on another thread.
			lock (_syncRoot)
			{
			}
		}
		#endregion

		#region IFileSecurity Members
		/// <summary>
		/// Build checks only the keys, against the lower-cased extension, so 'Report.XLSX' is
		/// skipped too; '.manifest' keeps the manifest file itself out of the signatures.
		/// </summary>
		public static readonly Dictionary<string, bool> FileExtExclusions = new Dictionary<string, bool>
		{
		    {".ldb", true},
		    {".manifest", true},
		    {".xls", true},
		    {".xlsx", true}
		};

	    /// <summary>
	    /// Reference-counted scope over one set of folder paths. The counter is guarded by the
	    /// manifest's lock, and only the 0-to-1 and 1-to-0 transitions touch the manifest file.
	    /// Enter, Enter, Leave, Leave adds the folders once and removes them once.
	    /// </summary>
	    public class FolderWhiteListScope : IReentrantScope
        {
            private readonly ISynchronizeInvoke _dispatcher;
            private readonly string[] _folderPaths;
            private readonly ILogger _logger;
            private readonly ProjectManifest _manifest;
            private int _entryCount;

            public FolderWhiteListScope(ProjectManifest manifest, ISynchronizeInvoke dispatcher, ILogger logger, params string[] folderPaths)
            {
                _folderPaths = folderPaths;
                _manifest = manifest;
                _dispatcher = dispatcher;
                _logger = logger;
            }

            public void Dispose()
            {
                // Disposing with two or more Enters outstanding throws instead of unwinding them;
                // with none outstanding it does nothing.
                if (_entryCount > 1)
                {
                    throw new RtuAdminException();
                }
                if (_entryCount == 1)
                {
                    Leave();
                }
            }

            public void Enter()
            {
                // Enter must run on the dispatcher thread, and the whitelist update also refuses
                // to run anywhere else.
                if (_dispatcher.InvokeRequired)
                {
                    throw new RtuAdminException();
                }
                bool firstEntry;
                lock (_manifest._syncRoot)
                {
                    firstEntry = (++_entryCount == 1);
                }
                if (firstEntry)
                {
                    _dispatcher.Invoke(new Action(() => AddToFolderWhiteList(_folderPaths)), new object[0]);
                }
            }

            public void Leave()
            {
                bool lastExit;
                lock (_manifest._syncRoot)
                {
                    if (_entryCount == 0)
                    {
                        throw new RtuAdminException();
                    }
                    lastExit = (--_entryCount == 0);
                }
                if (lastExit)
                {
                    // Removal also rebuilds the manifest, so files written while the folders were
                    // whitelisted get fresh signatures.
                    _dispatcher.Invoke(new Action(() => RemoveFromFolderWhiteList(_folderPaths)), new object[0]);
                }
            }

            private void AddToFolderWhiteList(string[] paths)
            {
                if (_dispatcher.InvokeRequired)
                {
                    throw new RtuAdminException();
                }
                if (!_manifest.Exists)
                {
                    return;
                }
                // Requested paths may be relative or absolute; Path.Combine keeps an absolute one
                // as it is, and normalising resolves '..' before the containment checks.
                paths = paths.Select(x => _manifest.NormalisePath(Path.Combine(_manifest._basePath, x))).ToArray();

                // The project folder itself may not be whitelisted, and every path must lie
                // strictly inside it. With base 'C:\P\Proj', 'Data' passes, while '.' (the base
                // itself) and '..\Other' throw SecurityException.
                if (paths.Any(x => x.Equals(_manifest._basePath, StringComparison.InvariantCultureIgnoreCase)))
                {
                    throw new SecurityException();
                }
                if (!paths.All(x => x.StartsWith(_manifest._basePath + Path.DirectorySeparatorChar, StringComparison.InvariantCultureIgnoreCase)))
                {
                    throw new SecurityException();
                }

                var relativePaths = paths.Select(x => _manifest.GetRelativePath(x)).ToArray();
                var requiresSave = false;

                XDocument document = _manifest.ReadDocument();
                List<string> whitelist = new List<string>(_manifest.GetWhitelist(document));
                foreach (var relativePath in relativePaths)
                {
					// A path already covered by a different whitelisted ancestor is skipped with
					// no count change; with 'Data' listed, a request for 'Data\Logs' adds nothing.
					// This comparison is case-sensitive.
					if (whitelist.Any(x => !x.Equals(relativePath, StringComparison.InvariantCulture) && relativePath.StartsWith(x + Path.DirectorySeparatorChar, StringComparison.InvariantCulture)))
                    {
                        continue; // handled by parent folder entry
                    }
                    requiresSave = true;

                    // A new folder element gets no count attribute. GetFolderUseageCountAttribute
                    // reads a missing count as 1, so a second scope on the same folder raises it
                    // to 2.
                    if (!whitelist.Contains(relativePath))
                    {
                        // add
                        var whitelistElement = document.Root.Elements("whitelist").Single();
                        var folderElement = new XElement("folder");
                        folderElement.Add(new XAttribute("name", relativePath));
                        whitelistElement.Add(folderElement);
                    }
                    else
                    {
                        // use count
                        var whitelistElement = document.Root.Elements("whitelist").Single();
                        var folderElement = GetWhitelistFolderElement(whitelistElement, relativePath);
                        var attribute = GetFolderUseageCountAttribute(folderElement);

                        var count = int.Parse(attribute.Value) + 1;
                        attribute.Value = count.ToString();
                    }
                }
                if (requiresSave)
                {
                    // Adding to the whitelist does not rebuild signatures; it only makes Validate
                    // skip those folders.
                    _manifest.SaveDocument(document);
                }
            }

            private static XAttribute GetFolderUseageCountAttribute(XElement folderElement)
            {
                var attribute = folderElement.Attribute("count");
                if (attribute == null)
                {
                    attribute = new XAttribute("count", 1);
                    folderElement.Add(attribute);
                }
                return attribute;
            }

            private void RemoveFromFolderWhiteList(string[] paths)
            {
                if (_dispatcher.InvokeRequired)
                {
                    throw new RtuAdminException();
                }
                if (!_manifest.Exists)
                {
                    return;
                }
                var relativePaths = paths.Select(x => _manifest.GetRelativePath(Path.Combine(_manifest._basePath, x))).ToArray();
                var requiresSave = false;

                var document = _manifest.ReadDocument();
                List<string> whitelist = new List<string>(_manifest.GetWhitelist(document));
                foreach (var relativePath in relativePaths)
                {
                    if (whitelist.Contains(relativePath))
                    {
                        var whitelistElement = document.Root.Elements("whitelist").Single();
                        XElement folderElement = GetWhitelistFolderElement(whitelistElement, relativePath);
                        var attribute = GetFolderUseageCountAttribute(folderElement);
                        var count = int.Parse(attribute.Value) - 1;
                        attribute.Value = count.ToString();
                        // At zero the folder entry leaves both the document and the local list, so
                        // the same path repeated later in this call is only logged. For example,
                        // an absent count reads as 1 and falls to 0.
                        if (count == 0)
                        {
                            folderElement.Remove();
                            whitelist.Remove(relativePath);
                        }
                        requiresSave = true;
                    }
                    else
                    {
                        // Expected when Add skipped the path because a parent folder already
                        // covered it.
                        _logger.Debug("Folder '{0}' not in list.", relativePath);
                    }
                }
                if (requiresSave)
                {
                    _manifest.SaveDocument(document);
                    // Saving first means CopyWhiteList carries the reduced whitelist into the
                    // rebuilt manifest.
                    _manifest.BuildAndWrite();
                }
            }

            private static XElement GetWhitelistFolderElement(XElement whitelistElement, string relativePath)
            {
                var folderElement = whitelistElement.Elements("folder").Single(x => x.Attribute("name").Value.Equals(relativePath, StringComparison.InvariantCultureIgnoreCase));
                return folderElement;
            }
        }

        /// <summary>
        /// The least amount of time that the project validation process will wait if the file stream connection is persistently held
        /// </summary>
        private readonly TimeSpan _timeLimitToOpenFile = TimeSpan.FromMinutes(2);
		
        /// <summary>
        /// Returns whether the file's current signature matches the manifest signature
        /// </summary>
        private bool IsValid(XElement fileSignature)
		{
			var file = fileSignature.Attribute("name").Value;
			var filePath = Path.Combine(_basePath, file);
			var savedSig = fileSignature.Attribute("value").Value;
			var currentValue = GetHash(filePath);
			// A file passes when its current hash equals the stored one, or when either value is
			// the Locked sentinel. A missing file gets an empty hash from GetHash and so fails
			// against a stored non-empty hash.
			if (!savedSig.Equals(currentValue, StringComparison.InvariantCulture) && !Locked.Equals(currentValue, StringComparison.InvariantCulture) &&
									  !Locked.Equals(savedSig, StringComparison.InvariantCulture))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds and overwrites an existing project manifest in the same folder as documentSource
		/// </summary>
		/// <remarks>Iterates through all files in project folder and subfolders, calculates the signature and generates the manifest</remarks>
		private void Build()
		{
            if (_dispatcher.InvokeRequired)
            {
                throw new RtuAdminException("Manifest invoked outside of queue thread");
            }
			lock (_syncRoot)
			{
				// The whole manifest is regenerated; whitelist entries are copied from the current
				// file together with their count attributes.
				using (new ScopeTimeLogger(_logger.Debug, "Building manifest"))
				{
					var builder = new StringBuilder();
					builder.AppendLine("<manifest schemaId='1.0' created='2000-01-01T00:00:00Z'>");
					// The whitelist is written and read back first because the file loop needs it
					// to skip whitelisted folders.
					var whitelist = CopyWhiteList(builder);
					builder.AppendLine("  <signatures>");
					var filePaths = GetFilePaths();
					foreach (var file in filePaths)
					{
						var fileExt = Path.GetExtension(file);
						if (fileExt == null)
						    continue;
						if (ProjectManifest.FileExtExclusions.ContainsKey(fileExt.ToLower()))
						{
							continue; // skip file
						}
					    var path = GetRelativePath(file);
					    if (IsWhiteListed(whitelist, path))
					    {
					        continue; // skip file
					    }
					    var hash = GetHash(file);
					    // Escape encodes quotes, ampersands and angle brackets in the name so the
					    // single-quoted attribute stays well-formed.
					    builder.AppendFormat("    <signature name='{0}' value='{1}'/>", SecurityElement.Escape(path), hash);
					    builder.AppendLine();
					}
					builder.AppendLine("  </signatures>");
					builder.AppendLine("</manifest>");
					// Malformed text throws here, before SaveDocument runs, leaving the old
					// manifest in place.
					var xml = XDocument.Parse(builder.ToString());
					SaveDocument(xml);
				}
			}
		}

	    private IEnumerable<string> GetFilePaths()
	    {
	        var timer = new Stopwatch();
            timer.Start();
            // Listing is retried every 10 ms for up to one second. If the folder has disappeared,
            // an empty list is returned; otherwise the timeout ends in RtuAdminSecurityException.
            while (timer.Elapsed < TimeSpan.FromSeconds(1))
            {
	            try
	            {
	                var filePathsToChecksum = new ProjectFilesToChecksum(_basePath);
	                var filePaths = filePathsToChecksum.GetFilePaths();
	                return filePaths;
	            }
	            catch (Exception)
	            {
	                _logger.Debug("Unable to get file names in path '{0}'.", _basePath);
	                if (!Directory.Exists(_basePath))
	                {
	                    _logger.Debug("Folder '{0}' no longer exists.", _basePath);
	                    return new string[0];
	                }
	            }
                Thread.Sleep(10);
            }

            // if file names cannot be read within a second then lockout
            throw new RtuAdminSecurityException();
	    }

	    private void SaveDocument(XDocument document)
		{
			// The old manifest file is deleted, and confirmed gone, before the document source
			// writes the new one.
			DeletePriorManifest();
			_documentSource.Write(document);
		}

        private string NormalisePath(string path)
        {
            try
            {
                // GetFullPath resolves relative paths and '..' segments, and stripping trailing
                // backslashes lets folder strings compare and concatenate uniformly. Failures are
                // logged and rethrown unchanged.
                return Path.GetFullPath(path).TrimEnd('\\');
            }
            catch (Exception e)
            {
                _logger.ErrorException(string.Format("Exception normalising path '{0}'.", path), e);
                throw;
            }
        }

        /// <summary>
		/// Reads the manifest document
		/// </summary>
		/// <returns></returns>
		private XDocument ReadDocument()
		{
			try
			{
				// Any read or parse failure reaches callers as RtuAdminSecurityException rather
				// than as an I/O or XML error.
				lock (_syncRoot)
				{
					return _documentSource.Read();
				}
			}
			catch (Exception)
			{
				throw new RtuAdminSecurityException();
			}
		}

        private bool IsWhiteListed(IEnumerable<string> whitelist, string path)
        {
            // file is in whitelisted folder or in a subversion folder
            return whitelist.Any(x => path.StartsWith(x + Path.DirectorySeparatorChar, StringComparison.InvariantCultureIgnoreCase)) || (path.Contains(".svn"));
        }

        private string[] GetWhitelist(XDocument document)
		{
			List<string> items = new List<string>();
			foreach (XElement fileSignature in document.Root.Descendants("folder"))
			{
				string folderPath = fileSignature.Attribute("name").Value;
				items.Add(folderPath);
			}
			return items.ToArray();
		}

        private string GetRelativePath(string file)
        {
            var fullPath = NormalisePath(file);
            // The prefix test is case-sensitive, and the result drops the base path plus one
            // separator: 'C:\P\Proj\Data' gives 'Data'.
            if (!fullPath.StartsWith(_basePath))
            {
                throw new RtuAdminException();
            }
            return fullPath.Substring(_basePath.Length + 1);
        }

        private IEnumerable<string> CopyWhiteList(StringBuilder stringBuilder)
        {
            // This checks the document source rather than the manifest file path; with no existing
            // document, the new manifest gets an empty whitelist.
            var document = _documentSource.Exists ? ReadDocument() : null;
            var folderElements = document == null ? new XElement[0] : document.Root.Descendants("folder").ToArray();
            stringBuilder.AppendLine("  <whitelist>");
            foreach (var folderElement in folderElements)
            {
                var count = folderElement.Attribute("count");
                stringBuilder.AppendFormat("    <folder name='{0}'{1}/>", SecurityElement.Escape(folderElement.Attribute("name").Value),
                    count == null ? string.Empty : " count='" + SecurityElement.Escape(count.Value) + "'");
                stringBuilder.AppendLine();
            }
            stringBuilder.AppendLine("  </whitelist>");
            return document == null ? new string[0] : GetWhitelist(document);
        }

        private void DeletePriorManifest()
		{
			DeleteFile(ManifestFilePath);
		}

		private void DeleteFile(string filePath)
		{
			if (File.Exists(filePath))
			{
				// Deletion can stay pending while another handle has the file open, so the file is
				// polled every 5 ms for up to 15 seconds before RtuAdminSecurityException is
				// thrown.
				File.Delete(filePath);
				var timer = new Stopwatch();
				timer.Start();
				TimeSpan timeLimitToOpenFile = TimeSpan.FromSeconds(15);
				while (timer.Elapsed <= timeLimitToOpenFile)
				{
					if (!File.Exists(filePath))
					{
						break;
					}
					Thread.Sleep(5);
				}
				timer.Stop();
				if (timer.Elapsed > timeLimitToOpenFile)
				{
					throw new RtuAdminSecurityException();
				}
			}
		}

		private string GetHash(string file)
		{
			// Callers pass absolute or relative paths; Path.Combine returns an absolute second
			// argument unchanged.
			var fullPath = Path.Combine(_basePath, file);
			var hash = string.Empty;
			if (!File.Exists(fullPath))
			{
				return hash;
			}
			var timer = new Stopwatch();
			timer.Start();
			// Only IOException, such as a sharing violation, is retried, every 5 ms for up to two
			// minutes; other exceptions from opening or hashing propagate.
			while (timer.Elapsed < _timeLimitToOpenFile)
			{
				try
				{
					using (FileStream stream = File.OpenRead(fullPath))
					{
						hash = _hashingAlgorithm.GetHash(stream);
						stream.Close();
					}
				}
				catch (IOException)
				{
					Thread.Sleep(5);
					continue;
				}
				break;
			}
			timer.Stop();
			// When the window runs out, the Locked sentinel is returned, and IsValid treats that
			// as a match.
			if (timer.Elapsed > _timeLimitToOpenFile)
			{
				hash = Locked;
			}
			return hash;
		}

        #region Fields

        public const string ManifestFileName = "Project.1.manifest";
		private readonly string _basePath;
		private readonly ISynchronizeInvoke _dispatcher;
		private readonly IXDocument _documentSource;
		private readonly IStreamHashingAlgorithm _hashingAlgorithm;
		private readonly ILogger _logger;
		private readonly Object _syncRoot = new Object();

	    private string ManifestFilePath
	    {
	        get { return Path.Combine(_basePath, ManifestFileName); }
	    }
        #endregion

        private bool Exists
        {
            get { return File.Exists(ManifestFilePath); }
        }
    }
    #endregion
}
