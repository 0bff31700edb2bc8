namespace RtuAdmin.App.Framework.Security.Policy
{
    using System.Xml.Linq;

    /// <summary>
    /// The policy document of the open project, held in memory. Writing replaces its content, so
    /// whoever holds the document sees the written policy.
    /// </summary>
    public class OpenProjectPolicyDocument : IXDocument
    {
        private readonly XDocument _document;

        public OpenProjectPolicyDocument(XDocument document)
        {
            _document = document;
        }

        public bool Exists
        {
            get { return true; }
        }

        public XDocument Write(XDocument document)
        {
            if (!ReferenceEquals(document, _document))
            {
                _document.ReplaceNodes(new XDocument(document).Nodes());
            }
            return _document;
        }

        public XDocument Read()
        {
            return _document;
        }
    }
}
