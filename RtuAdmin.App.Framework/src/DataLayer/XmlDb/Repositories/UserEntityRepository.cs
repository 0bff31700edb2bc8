/*
 * Keeps a user repository in step with the "users" XML element by reacting to that element's
 * change events.
 */
namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Repositories
{
    using System.Xml.Linq;
    using global::Zalnemex.Utilities.Logging;
    using RtuAdmin.App.Framework.DataLayer;
    using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
    using RtuAdmin.App.Framework.DataLayer.XmlDb.Factories;

    public class UserEntityRepository : RestorableEntityRepositoryBase<UserEntity, UserEntity.SerializableImage>
    {
        private readonly XElement _element;

        public UserEntityRepository(IChangedBroadcaster<IRepository<UserEntity>> broadcaster, IEntityFactory<UserEntity> entityFactory, XElement element, ILogger logger)
            : base(broadcaster, entityFactory, logger)
        {
            _element = element;
            // LINQ to XML raises Changed on ancestors too, so edits to any nested user element
            // arrive here.
            _element.Changed += OnElementChanged;
        }

        private void OnElementChanged(object sender, XObjectChangeEventArgs e)
        {
            // Each change builds a synchroniser that matches "user" elements to entities through
            // the "name" attribute and UserName.
            new XElementRepositorySynchroniser<UserEntity>(this, "user", "name", x => x.UserName).SynchroniseWithXElement(e.ObjectChange, _element);
        }
    }
}
