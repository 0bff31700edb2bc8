/*
 * Compares a new selection against a prior snapshot. Each object passed to AddSelected joins the
 * current selection and leaves the orphaned list; it is also marked newly selected if the snapshot
 * lacks it. Matching uses Equals, and a repeat of an already recorded object adds nothing.
 */
using System.Collections.Generic;
using System.Linq;

namespace RtuAdmin.App.Framework.Context
{
    public class ContextSelection
    {
        private readonly IList<object> _newlySelected;
        private readonly List<object> _orphaned;
        private readonly object[] _priorSelectedObjects;
        private readonly IList<object> _selected;

        public ContextSelection(object[] priorSelectedObjects)
        {
            _priorSelectedObjects = priorSelectedObjects;
            _newlySelected = new List<object>();
            // Starts as a copy of the prior selection, so anything AddSelected never receives
            // stays orphaned.
            _orphaned = new List<object>(priorSelectedObjects);
            _selected = new List<object>();
        }

        public object[] Orphaned
        {
            get { return _orphaned.ToArray(); }
        }

        public object[] NewlySelected
        {
            get { return _newlySelected.ToArray(); }
        }

        public object[] Selected
        {
            get { return _selected.ToArray(); }
        }

        public void AddSelected<T>(T[] selectedObjects)
        {
            foreach (T selectedObject in selectedObjects)
            {
                if (!_selected.Any(x => x.Equals(selectedObject)))
                {
                    _selected.Add(selectedObject);
                }
                if (_orphaned.Any(x => x.Equals(selectedObject)))
                {
                    _orphaned.Remove(selectedObject);
                }
                // Example: prior {A, B} and AddSelected({B, C}) give Selected {B, C}, Orphaned {A}
                // and NewlySelected {C}.
                if (!_priorSelectedObjects.Any(x => x.Equals(selectedObject)))
                {
                    if (!_newlySelected.Any(x => x.Equals(selectedObject)))
                    {
                        _newlySelected.Add(selectedObject);
                    }
                }
            }
        }

        public T[] GetSelected<T>()
        {
            // Filters the current selection by runtime type, so instances of types derived from T
            // are included.
            return Selected.Where(x => x is T).Cast<T>().ToArray();
        }
    }
}
