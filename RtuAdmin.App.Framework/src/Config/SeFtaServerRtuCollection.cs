namespace RtuAdmin.App.Framework.Config
{
    using System;
    using System.Configuration;

	public sealed class SeFtaServerRtuCollection : ConfigurationElementCollection
	{
       public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // AddRemoveClearMap lets the config file list RTUs with add, remove and clear
                // entries, matched by ID.
                return ConfigurationElementCollectionType.AddRemoveClearMap;
            }
        }
        /// <summary>
        /// Get the settings for an RTU from the collection
        /// </summary>
        /// <param name="id">Id of RTU to look for and if not found add to the collection</param>
        /// <returns>RTU configuration element</returns>
        public SeFtaServerRtuConfigElement Get(Guid id)
        {
            // Get always returns an element; an unknown id adds a new RTU element holding only the
            // ID.
            SeFtaServerRtuConfigElement customElement = this[id];
            if (customElement != null)
                return customElement;

            customElement = new SeFtaServerRtuConfigElement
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
        /// <returns>RTU configuration element</returns>
        public new SeFtaServerRtuConfigElement this[int Index]
        {
            get { return (SeFtaServerRtuConfigElement)BaseGet(Index); }
            set
            {
                // The old element at this index goes first, so the new value replaces it instead
                // of shifting it.
                if (BaseGet(Index) != null)
                    BaseRemoveAt(Index);
                BaseAdd(Index, value);
            }
        }

        /// <summary>
        /// ConfigurationElementCollection indexer
        /// </summary>
        /// <param name="id">RTU id</param>
        /// <returns>RTU configuration element</returns>
        public new SeFtaServerRtuConfigElement this[string id] { get { return (SeFtaServerRtuConfigElement)BaseGet(new Guid(id)); } }
        /// <summary>
        /// Looks up by the Guid itself, the same key that GetElementKey returns.
        /// </summary>
        public SeFtaServerRtuConfigElement this[Guid id] { get { return (SeFtaServerRtuConfigElement)BaseGet((object)id); } }

        /// <summary>
        /// Add an RTU to the collection
        /// </summary>
        /// <param name="customElement">RTU configuration element</param>
        public void Add(SeFtaServerRtuConfigElement customElement)
        {
            BaseAdd(customElement);
        }

        protected override void BaseAdd(ConfigurationElement element)
        {
            // Passing false means adding an RTU whose ID already exists does not throw.
            BaseAdd(element, false);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new SeFtaServerRtuConfigElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Lookups and duplicate checks are keyed on the ID.
            return ((SeFtaServerRtuConfigElement)element).ID;
        }

        public int IndexOf(SeFtaServerRtuConfigElement element)
        {
            return BaseIndexOf(element);
        }

        /// <summary>
        /// Remove an RTU from the collection
        /// </summary>
        /// <param name="server">RTU element to remove from collection</param>
        public void Remove(SeFtaServerRtuConfigElement server)
        {
            // Removal happens only when this exact element is found, and is then done by its ID.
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
