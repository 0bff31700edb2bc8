/*
 * Holds the current focus and the selection derived from it, and broadcasts each change. A focus
 * change stores the new focused objects, rebuilds the selection and sends an event with the focus
 * and selection deltas; an empty focus first climbs to the parents of the old focus. The rebuild
 * adds the focus to the previous selection and lets the relationships spread it parent-to-child,
 * then child-to-parent. New listeners get the current state at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Context
{
	public class SelectedContextManager : ICurrentContextService
	{
		private readonly ILogger _logger;
		private readonly IChangedBroadcaster<SelectedContextChangedEvent> _selectionBroadcaster;
		private readonly object _syncRoot = new object();
		private bool _isBusy;
		private ObjectsList _focusedObjects = new object[] {};

		public SelectedContextManager(IChangedBroadcaster<SelectedContextChangedEvent> selectionBroadcaster, ILogger logger, params IContextRelationship[] relationships)
		{
			SelectedItems = new object[] {};
			_selectionBroadcaster = selectionBroadcaster;
			_logger = logger.GetChild("Context");
			Relationships = relationships;
		}

		public ObjectsList FocusedItems
		{
			get { return _focusedObjects; }
		}

		public ObjectsList SelectedItems { get; private set; }
		public IContextRelationship[] Relationships { get; private set; }

		public void Close()
		{
			_selectionBroadcaster.Close();
		}

		public void AddListener(IChangeListener<SelectedContextChangedEvent> listener)
		{
			_selectionBroadcaster.AddListener(listener);
			listener.OnChange(GetCurrentState());
		}

		public void RemoveListener(IChangeListener<SelectedContextChangedEvent> listener)
		{
			_selectionBroadcaster.RemoveListener(listener);
		}

		/// <summary>
		/// Events pushed in through the listener interface are ignored here.
		/// </summary>
		void IChangeListener<SelectedContextChangedEvent>.OnChange(SelectedContextChangedEvent state)
		{
		}

		public void OnFocusChanged(params object[] objectsWithFocus)
		{
			lock (_syncRoot)
			{
				// The lock is reentrant for the owning thread, so this flag is what catches a
				// nested call, such as a listener changing focus while a broadcast is still
				// running.
				if (_isBusy)
				{
					throw new InvalidOperationException();
				}
				_isBusy = true;
				try
				{
					OnGainedFocus(objectsWithFocus);
				}
				finally
				{
					_isBusy = false;
				}
			}
		}

		private void OnGainedFocus(object[] objectsWithFocus)
		{
			// An empty focus first tries the parents of the current focus; the recursive call
			// passes a non-empty array and so takes the normal path below.
			if (objectsWithFocus.Length == 0)
			{
				ObjectsList parents = GetParentOfFocus();
				if (parents.Any())
				{
					_logger.Debug("Focus lost, seeking parent.");
					OnGainedFocus(parents);
					return;
				}
				_logger.Info("No object with focus in context.");

				_focusedObjects = new object[] {};
				BuildSelectionTree();
				_selectionBroadcaster.OnChange(GetCurrentState());
				return;
			}
			_logger.Trace("{0} objects have focus in context.", objectsWithFocus.Length);
			var osLost = _focusedObjects.Except(objectsWithFocus).ToArray();
			var osGained = objectsWithFocus.Except(_focusedObjects).ToArray();
			// Example: focus [A, B] changed to [B, C] gives lost [A] and gained [C]. The length
			// check also catches duplicates, since [A, A] against [A] has no set difference. An
			// unchanged focus sends nothing.
			if (objectsWithFocus.Length != _focusedObjects.Count() || osLost.Length != 0 || osGained.Length != 0)
			{
				_focusedObjects = objectsWithFocus;
				var selection = BuildSelectionTree();

				_selectionBroadcaster.OnChange(new SelectedContextChangedEvent(FocusedItems, osGained, osLost, SelectedItems, selection.NewlySelected, selection.Orphaned));
			}
		}

		private ObjectsList GetParentOfFocus()
		{
			return Relationships.SelectMany(x => x.GetParentsOf(_focusedObjects)).Distinct().ToArray();
		}

		public void Refresh()
		{
			BuildSelectionTree();
			_selectionBroadcaster.OnChange(GetCurrentState());
		}

		public void RefreshIfSelected(object entity)
		{
			if (SelectedItems.Any(x => x.GetType() == entity.GetType() && x.Equals(entity)))
			{
				Refresh();
			}
		}

		public IEnumerable<T> GetFocusedItems<T>() where T : class
		{
			return FocusedItems.Where(x => x as T != null).Cast<T>();
		}

		private ContextSelection BuildSelectionTree()
		{
			var selection = new ContextSelection(SelectedItems.ToArray());
			selection.AddSelected(_focusedObjects.ToArray());

			ScanRelationships(x => x.SelectIfParentSelected(selection));
			ScanRelationships(x => x.SelectIfChildSelected(selection));
			SelectedItems = selection.Selected.ToArray();
			return selection;
		}

		private SelectedContextChangedEvent GetCurrentState()
		{
			return new SelectedContextChangedEvent(FocusedItems, new object[] { }, new object[] { }, SelectedItems, new object[] { }, new object[] { });
		}

		private void ScanRelationships(Func<IContextRelationship, bool> function)
		{
			var list = new List<IContextRelationship>(Relationships);
			var anyChanged = true;
			// Each pass runs every remaining relationship, and one that changes the selection is
			// dropped from later passes. The loop ends when a pass changes nothing or none remain.
			// Example: R2 changes on pass one and is dropped, R1 changes on pass two, R3 never
			// does, so pass three ends the loop.
			while (anyChanged && list.Count > 0)
			{
				anyChanged = false;
				var listCopy = new List<IContextRelationship>(list);
				foreach (var relationship in listCopy)
				{
					var changed = function(relationship);
					if (changed)
					{
						list.Remove(relationship);
						anyChanged = true;
					}
				}
			}
		}
	}
}
