using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace RtuAdmin.App.Utilities.Backups
{
    /// <summary>
    /// One restore point as stored in the manifest. Its backup files live in a subfolder of the
    /// category folder named by Id.
    /// </summary>
    public class BackupPoint
    {
        private readonly DirectoryInfo _categoryFolder;
        public BackupPoint(DirectoryInfo categoryFolder)
        {
            _categoryFolder = categoryFolder;
        }

        /// <summary>
        /// Every property goes through XAttribute, so a null value throws here.
        /// </summary>
        public XElement ToElement()
        {
            var element = new XElement("point");
            element.Add(new XAttribute("id", Id));
            element.Add(new XAttribute("project", ProjectName));
            // XAttribute stores the DateTime in XML round-trip format, which Load parses back.
            element.Add(new XAttribute("timeUtc", TimeUtc));
            element.Add(new XAttribute("policyId", PolicyId));
            element.Add(new XAttribute("user", UserName));
            element.Add(new XElement("description", Description));
            element.Add(new XAttribute("appver", ApplicationVersion));
            element.Add(new XAttribute("host", Host));
            
            return element;
        }

        public string Id { get; set; }

        public DateTime TimeUtc { get; set; }

        public string Description { get; set; }

        public string ProjectName { get; set; }

        public string PolicyId { get; set; }

        public string UserName { get; set; }

        public string ApplicationVersion { get; set; }

        public string Host { get; set; }

        public DirectoryInfo BackupFolder
        {
            get { return new DirectoryInfo(Path.Combine(_categoryFolder.FullName, Id)); }
        }

        /// <summary>
        /// Every attribute and the description must be present exactly once; otherwise Single
        /// throws.
        /// </summary>
        public void Load(XElement element)
        {
            var attributes = element.Attributes();

            Id = attributes.Single(x => x.Name == "id").Value;
            ProjectName = attributes.Single(x => x.Name == "project").Value;
            PolicyId = attributes.Single(x => x.Name == "policyId").Value;
            UserName = attributes.Single(x => x.Name == "user").Value;
            // DateTime.Parse may convert the stored UTC value to local time, depending on the Kind
            // written.
            TimeUtc = DateTime.Parse(attributes.Single(x => x.Name == "timeUtc").Value);
            Description = element.Descendants().Single(x => x.Name == "description").Value;
            ApplicationVersion = attributes.Single(x => x.Name == "appver").Value;
            Host = attributes.Single(x => x.Name == "host").Value;
        }
    }
}
