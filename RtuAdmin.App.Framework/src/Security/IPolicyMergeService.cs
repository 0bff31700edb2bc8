/*
 * An IXDocument whose changes can be observed by adding and removing listeners typed on this
 * service.
 */
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Security
{
    public interface IPolicyMergeService : IXDocument
    {
        void AddListener(IChangeListener<IPolicyMergeService> listener);
        void RemoveListener(IChangeListener<IPolicyMergeService> listener);
    }
}
