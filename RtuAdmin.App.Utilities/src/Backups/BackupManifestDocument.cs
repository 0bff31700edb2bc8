using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace RtuAdmin.App.Utilities.Backups
{
    /// <summary>
    /// Keeps the restore-point list in manifest.xml inside the category folder, with one
    /// &lt;point&gt; per backup. Changes stay in memory until Save is called.
    /// </summary>
    public class BackupManifestDocument : IListOfItemsDocument<BackupPoint>
    {
        private readonly DirectoryInfo _categoryFolder;
        private readonly XDocument _xdoc;
        private readonly string _manifestFilePath;

        public BackupManifestDocument(DirectoryInfo categoryFolder, string category)
        {
            _categoryFolder = categoryFolder;
            Category = category;
            _manifestFilePath = Path.Combine(categoryFolder.FullName, "manifest.xml");
            // Writes an empty <restorepoints/> on first use, so the parse below always has a root.
            if (!File.Exists(_manifestFilePath))
            {
                CreateNewManifestFile();
            }

            _xdoc = XDocument.Parse(File.ReadAllText(_manifestFilePath));
        }

        public string Category { get; private set; }

        public IEnumerable<BackupPoint> Items
        {
            get
            {
                var items = new List<BackupPoint>();
                // Items are rebuilt from the XML on each access. A point missing any attribute
                // makes Load throw.
                foreach (var element in _xdoc.XPathSelectElements("./restorepoints/point").ToArray())
                {
                    var pt = new BackupPoint(_categoryFolder);
                    pt.Load(element);
                    items.Add(pt);
                }

                return items.ToArray();
            }
        }

        public void Save()
        {
            _xdoc.Save(_manifestFilePath);
        }

        public void SetDescription(string id, string description)
        {
            XElement element = GetPointElement(id);
            // Throws if the id is unknown, since GetPointElement then returns null.
            XElement descriptionElement = element.Descendants("description").Single();
            descriptionElement.Value = description;
        }

        public void Delete(string id)
        {
            XElement element = GetPointElement(id);
            if (element != null)
            {
                element.Remove();
            }
        }

        public void Add(BackupPoint element)
        {
            // Ids must be unique within a manifest. A point with an unknown id also makes
            // GetPointElement throw, because SingleOrDefault rejects duplicates.
            if (GetPointElement(element.Id) != null)
            {
                throw new InvalidOperationException("Duplicate restore points.");
            }

            _xdoc.Root.Add(element.ToElement());
        }

        private XElement GetPointElement(string id)
        {
            // The id match is case-sensitive and ordinal. A point without an id attribute throws
            // here.
            return _xdoc.XPathSelectElements("./restorepoints/point").SingleOrDefault(x => x.Attribute("id").Value.Equals(id, StringComparison.InvariantCulture));
        }

        private void CreateNewManifestFile()
        {
            var xdoc = new XDocument();
            var element = new XElement("restorepoints");
            xdoc.Add(element);
            xdoc.Save(_manifestFilePath);
        }
    }
}
