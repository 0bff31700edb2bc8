using System.Collections.Generic;

namespace RtuAdmin.App.Utilities.Backups
{
    /// <summary>
    /// A persisted list of items of one category, addressed by id.
    /// </summary>
    public interface IListOfItemsDocument<T>
    {
        string Category { get; }

        IEnumerable<T> Items { get; }

        void Save();

        void SetDescription(string id, string description);

        void Delete(string id);

        void Add(T element);
    }
}
