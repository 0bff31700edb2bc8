/*
 * Groups parameterless callbacks. ActionsDictionary keeps one list per key and creates an empty
 * list the first time a key is read. ActionsList collects callbacks and hands them out as an
 * array.
 */
using System;
using System.Collections.Generic;

namespace IxvoRio.NWorkflow
{
    public class ActionsDictionary<T>
    {
        private readonly Dictionary<T, List<Action>> _inner = new Dictionary<T, List<Action>>();

        /// <summary>
        /// Reading an unknown key adds it first, so callers can append straight to the returned
        /// list; the same list comes back on later reads of that key.
        /// </summary>
        public List<Action> this[T key]
        {
            get
            {
                EnsureKeyExists(key);
                return _inner[key];
            }
        }

        private void EnsureKeyExists(T key)
        {
            if (!_inner.ContainsKey(key))
            {
                _inner.Add(key, new List<Action>());
            }
        }
    }

    public class ActionsList
    {
        private readonly List<Action> _inner = new List<Action>();

        public Action[] Actions
        {
            // ToArray returns a new array, so callbacks added later do not appear in an array
            // already handed out.
            get { return _inner.ToArray(); }
        }

        public void Add(Action action)
        {
            _inner.Add(action);
        }
    }
}
