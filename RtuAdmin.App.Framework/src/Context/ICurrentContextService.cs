/*
 * Tracks the focused and selected objects, and both broadcasts and listens for
 * SelectedContextChangedEvent. Focus changes arrive through OnFocusChanged, Relationships supply
 * the parent and child links, and GetFocusedItems filters focused items to a reference type.
 */
using System.Collections.Generic;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Context
{
    public interface ICurrentContextService : IChangedBroadcaster<SelectedContextChangedEvent>,
        IChangeListener<SelectedContextChangedEvent>
    {
        ObjectsList FocusedItems { get; }
        ObjectsList SelectedItems { get; }
        IContextRelationship[] Relationships { get; }
        void OnFocusChanged(params object[] objectsWithFocus);
        void Refresh();
        void RefreshIfSelected(object entity);
        IEnumerable<T> GetFocusedItems<T>() where T : class;
    }
}
