/*
 * Presents several IXDocument sources as one merged policy document. Write resets the merge
 * strategy to the incoming document and saves it to every source. It then reads all sources back,
 * merges them, saves the merged result to every source and reloads the access-control policy. Read
 * performs only the read-and-merge step. Every merge notifies the registered listeners.
 */
namespace RtuAdmin.App.Framework.Security
{
    using System.Collections.Generic;
    using System.Linq;
    using LegacyInterop;
    using Policy;
    using RBAC;
    using System.Xml.Linq;
    using Utilities;

    public class XmlPolicyMergeService : IPolicyMergeService, IXDocument
    {
        private readonly IAccessControl _accessControl;
        private readonly IChangedBroadcaster<IPolicyMergeService> _broadcaster;
        private readonly List<IXDocument> _persistenceServices;
        private readonly PolicyMergeStrategy _strategy;

        public XmlPolicyMergeService(PolicyMergeStrategy strategy, IAccessControl accessControl, IChangedBroadcaster<IPolicyMergeService> broadcaster, params IXDocument[] documentSources)
        {
			this._strategy = strategy;
			this._accessControl = accessControl;
			this._broadcaster = broadcaster;
			this._persistenceServices = new List<IXDocument>(documentSources);
        }

        public void AddListener(IChangeListener<IPolicyMergeService> listener)
        {
			this._broadcaster.AddListener(listener);
        }

        public void RemoveListener(IChangeListener<IPolicyMergeService> listener)
        {
			this._broadcaster.RemoveListener(listener);
        }

        public XDocument Write(XDocument document)
        {
			this._strategy.Reset(document);
            // Writing the incoming document to every source first means the merge starts from what
            // each source holds after that write.
            SaveAll(document);
           var merged = LoadAndMerge();
            SaveAll(merged);

            if (_accessControl != null)
            {
				_accessControl.Policy.Reload(); // this might be a problem if two services are serving up policy.  code above is assumeing only one authoritative source for each type. service 1 might def A and service 2 might define B
            }
            return merged;
        }

        public XDocument Read()
        {
            return LoadAndMerge();
        }

        /// <summary>
        /// Read needs no stored file, so the merged document always counts as existing.
        /// </summary>
        public bool Exists { get { return true; } }

        private void SaveAll(XDocument document)
        {
            foreach (var service in _persistenceServices)
            {
                service.Write(document);
            }
        }

        private XDocument LoadAndMerge()
        {
            // Select is deferred, so First() and every pass of the loop below call Read on the
            // sources again; each pass merges freshly read documents.
            var documents = this._persistenceServices.Select(x => x.Read());
            _strategy.Reset(documents.First());
            bool merging = true;
            while (merging)
            {
                merging = false;
                foreach (var document in documents)
                {
                    // The loop repeats while any Merge in a pass reports a change, and ends only
                    // after a full pass in which every Merge returns false.
                    merging |= Merge(document);
                }
            }
            // Listeners hear of every merge, including the ones done by Read.
            _broadcaster.OnChange(this);
            return _strategy.Document;
        }

        #region Support

        private bool Merge(XDocument xDocument)
        {
            if (xDocument.Root == null)
            {
				var element = new XElement("policy"); // 'null' ok.  just means the source doesn't have any policy data - normal and expected.
                xDocument.Add(element);
            }
           return _strategy.Merge(xDocument);
        }

        #endregion
    }
}
