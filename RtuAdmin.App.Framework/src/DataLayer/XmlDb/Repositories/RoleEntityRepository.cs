/*
 * Keeps a role repository in step with an XML element. Whenever the element changes, the
 * repository builds a synchroniser for "role" child elements keyed by their "id" attribute. On an
 * Add change, role elements with a non-blank id not yet in the repository are inserted from the
 * element and marked dirty. On a Remove change, entities whose id has no matching role element are
 * deleted. Other change kinds do nothing, and the collection-changed notification fires only when
 * something was inserted or deleted.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Repositories
{
    public class RoleEntityRepository : RestorableEntityRepositoryBase<RoleEntity, RoleEntity.SerializableImage>
    {
        private readonly XElement _element;

        public RoleEntityRepository(IChangedBroadcaster<IRepository<RoleEntity>> broadcaster,
                                    IEntityFactory<RoleEntity> entityFactory, XElement element, ILogger logger)
            : base(broadcaster, entityFactory, logger)
        {
            _element = element;
            // XElement.Changed also fires for changes to descendants, so edits to nested nodes
            // trigger a sync as well.
            _element.Changed += OnElementChanged;
        }

        private void OnElementChanged(object sender, XObjectChangeEventArgs e)
        {
            const string idAttributeName = "id";
            const string elementName = "role";
            // A new synchroniser is built for each event; it keeps no state between calls.
            var synchroniser = new XElementRepositorySynchroniser<RoleEntity>(this, elementName, idAttributeName,
                                                                              x => x.Id.ToString());
            synchroniser.SynchroniseWithXElement(e.ObjectChange, _element);
        }
    }

    public class XElementRepositorySynchroniser<T> where T : IEntity
    {
        private readonly string _elementName;
        private readonly Func<T, string> _getEntityId;
        private readonly string _idAttributeName;
        private readonly IRepository<T> _repository;

        public XElementRepositorySynchroniser(IRepository<T> repository, string elementName, string idAttributeName,
                                              Func<T, string> getEntityId)
        {
            _repository = repository;
            _elementName = elementName;
            _idAttributeName = idAttributeName;
            _getEntityId = getEntityId;
        }

        public void SynchroniseWithXElement(XObjectChange change, XElement xElement)
        {
            var hasChanged = false;
            if (change == XObjectChange.Add)
            {
                // Entities are keyed by the string from _getEntityId; two entities mapping to the
                // same string make ToDictionary throw ArgumentException.
                var entityRecords = _repository.GetAll().ToDictionary(_getEntityId, v => v);
                foreach (var xElementForEntity in xElement.Elements(_elementName))
                {
                    var idAttribute = xElementForEntity.Attributes()
                                                       .FirstOrDefault(x => x.Name == _idAttributeName);
                    // Example: <role id="3"/> with no entity "3" is inserted; a role element with
                    // no id, or with a blank id, is skipped.
                    if ((idAttribute != null) && !string.IsNullOrWhiteSpace(idAttribute.Value) &&
                        !entityRecords.ContainsKey(idAttribute.Value))
                    {
                        var entity = _repository.InsertNew(xElementForEntity);
                        entity.EntityState = EntityState.Dirty;
                        hasChanged = true;
                    }
                }
            }
            else if (change == XObjectChange.Remove)
            {
                // Elements without an id map to "" via GetIdAttribute; two such elements, or
                // duplicate ids, are grouped under one key.
                var xElementsById = xElement.Elements(_elementName)
                                            .GroupBy(GetIdAttribute)
                                            .ToDictionary(g => g.Key, g => g.First());

                // ToArray copies the entities first, so deleting them during the loop does not
                // alter the sequence being enumerated.
                foreach (var entity in _repository.GetAll().ToArray())
                {
                    // Example: elements with ids "1" and "2" against entities "1", "2" and "3"
                    // delete only entity "3".
                    if (!xElementsById.ContainsKey(_getEntityId(entity)))
                    {
                        _repository.Delete(entity);
                        hasChanged = true;
                    }
                }
            }
            if (hasChanged)
            {
                _repository.NotifyCollectionChanged();
            }
        }

        /// <summary>
        /// Returning "" instead of null for a missing attribute keeps ToDictionary from throwing on
        /// a null key.
        /// </summary>
        private string GetIdAttribute(XElement element)
        {
            var attribute = element.Attribute(_idAttributeName);
            if (attribute != null)
            {
                return attribute.Value;
            }
            return "";
        }
    }
}
