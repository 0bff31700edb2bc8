namespace RtuAdmin.App.Framework.Config
{
    using System;
    using System.Configuration;

    public sealed class SeFtaServerCollection : ConfigurationElementCollection
    {
       public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // AddRemoveClearMap lets the config file use add, remove and clear entries, which
                // are matched by the key from GetElementKey.
                return ConfigurationElementCollectionType.AddRemoveClearMap;
            }
        }

        /// <summary>
        /// Get the settings for a server from the collection
        /// </summary>
        /// <param name="id">Id of server to look for and if not found add to the collection</param>
        /// <returns>Server configuration element</returns>
        public SeFtaServerConfigElement Get(Guid id)
        {
            // Get never returns null: a missing id adds a new element holding only that ID, so a
            // lookup can grow the collection.
            SeFtaServerConfigElement customElement = this[id];
            if (customElement != null)
                return customElement;

            customElement = new SeFtaServerConfigElement
            {
                ID = id
            };
            Add(customElement);

            return customElement;
        }

        /// <summary>
        /// ConfigurationElementCollection indexer
        /// </summary>
        /// <param name="Index">Item index</param>
        /// <returns>Server configuration element</returns>
        public new SeFtaServerConfigElement this[int Index]
        {
            get { return (SeFtaServerConfigElement)BaseGet(Index); }
            set
            {
                // The old element is removed first, so the new one takes its place instead of
                // pushing it along.
                if (BaseGet(Index) != null)
                    BaseRemoveAt(Index);
                BaseAdd(Index, value);
            }
        }

        /// <summary>
        /// ConfigurationElementCollection indexer
        /// </summary>
        /// <param name="id">Server id</param>
        /// <returns>Server configuration element</returns>
        public new SeFtaServerConfigElement this[string id] { get { return (SeFtaServerConfigElement)BaseGet(new Guid(id)); } }
        /// <summary>
        /// Looks up by the Guid itself, the same key that GetElementKey returns.
        /// </summary>
        public SeFtaServerConfigElement this[Guid id] { get { return (SeFtaServerConfigElement)BaseGet((object)id); } }

        /// <summary>
        /// Add a server to the collection
        /// </summary>
        /// <param name="customElement">Server configuration element</param>
        public void Add(SeFtaServerConfigElement customElement)
        {
            BaseAdd(customElement);
        }

        protected override void BaseAdd(ConfigurationElement element)
        {
            // Passing false means adding an element whose key is already present does not throw.
            BaseAdd(element, false);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new SeFtaServerConfigElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The ID is the key that lookups and the duplicate check go by.
            return ((SeFtaServerConfigElement)element).ID;
        }

        public int IndexOf(SeFtaServerConfigElement element)
        {
            return BaseIndexOf(element);
        }

        /// <summary>
        /// Remove a server from the collection
        /// </summary>
        /// <param name="server">Server element to remove from collection</param>
        public void Remove(SeFtaServerConfigElement server)
        {
            // Nothing is removed unless this element is in the collection; the removal itself then
            // goes by the element's ID.
            if (BaseIndexOf(server) >= 0)
                BaseRemove(server.ID);
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        public void Remove(string id)
        {
            BaseRemove(new Guid(id));
        }

        public void Clear()
        {
            BaseClear();
        }
    }
}
