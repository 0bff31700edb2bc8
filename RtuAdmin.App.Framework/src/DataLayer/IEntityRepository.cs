namespace RtuAdmin.App.Framework.DataLayer
{
    /// <summary>
    /// Repository of data layer entities.
    /// </summary>
    public interface IEntityRepository<T> : IRepository<T> where T : IEntity
    {
    }
}
