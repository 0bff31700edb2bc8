/*
 * Scopes listener registrations on top of a shared context service. Every call passes straight
 * through to the inner service, but listeners added here are also recorded. Close can then remove
 * just those, leaving the inner service and its other listeners running.
 */
using System.Collections.Generic;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Context
{
	public class SubLifecycleContextService : ICurrentContextService
	{
		private readonly ICurrentContextService _inner;
		private readonly List<IChangeListener<SelectedContextChangedEvent>> _localListeners = new List<IChangeListener<SelectedContextChangedEvent>>();

		public SubLifecycleContextService(ICurrentContextService inner)
		{
			_inner = inner;
		}

		public ObjectsList FocusedItems
		{
			get { return _inner.FocusedItems; }
		}

		public ObjectsList SelectedItems
		{
			get { return _inner.SelectedItems; }
		}

		public IContextRelationship[] Relationships
		{
			get { return _inner.Relationships; }
		}

		public void Close()
		{
			// Duplicates recorded by repeated AddListener calls each get their own RemoveListener
			// call on the inner service.
			IChangeListener<SelectedContextChangedEvent>[] listeners = _localListeners.ToArray();
			_localListeners.Clear();
			foreach (IChangeListener<SelectedContextChangedEvent> listener in listeners)
			{
				_inner.RemoveListener(listener);
			}
		}

		public void OnChange(SelectedContextChangedEvent state)
		{
			_inner.OnChange(state);
		}

		public void AddListener(IChangeListener<SelectedContextChangedEvent> listener)
		{
			_localListeners.Add(listener);
			_inner.AddListener(listener);
		}

		public void RemoveListener(IChangeListener<SelectedContextChangedEvent> listener)
		{
			// List.Remove drops only the first recorded copy of the listener.
			_localListeners.Remove(listener);
			_inner.RemoveListener(listener);
		}

		public void OnFocusChanged(params object[] objectsWithFocus)
		{
			_inner.OnFocusChanged(objectsWithFocus);
		}

		public void Refresh()
		{
			_inner.Refresh();
		}

		public void RefreshIfSelected(object entity)
		{
			_inner.RefreshIfSelected(entity);
		}

		public IEnumerable<T> GetFocusedItems<T>() where T : class
		{
			return _inner.GetFocusedItems<T>();
		}
	}
}
