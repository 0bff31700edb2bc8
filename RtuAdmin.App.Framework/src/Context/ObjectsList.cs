/*
 * Wraps an object array so selection and focus sets can be passed around, with typed lookups that
 * filter the items by runtime type. The array is held and handed back without copying, so both
 * implicit conversions share the same instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RtuAdmin.App.Framework.Context
{
	public class ObjectsList : IEnumerable<object>
	{
		private readonly object[] _items;

		public ObjectsList()
		{
			_items = new object[] {};
		}

		private ObjectsList(object[] items)
		{
			_items = items;
		}

		public IEnumerator<object> GetEnumerator()
		{
			return _items.Cast<object>().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public object[] ToArray()
		{
			return _items;
		}

		public static implicit operator object[](ObjectsList rhs)
		{
			return rhs._items;
		}

		public static implicit operator ObjectsList(object[] rhs)
		{
			return new ObjectsList(rhs);
		}

		public T[] Get<T>() where T : class
		{
			return _items.Where(x => x as T != null).Cast<T>().ToArray();
		}

		public T GetSingle<T>() where T : class
		{
			var objects = Get<T>();
			// Zero matches and several matches both give null.
			return objects.Length == 1 ? objects.First() : null;
		}

		public T[] GetArray<T>()
		{
			// Looks for exactly one item that is itself a T[] and returns that array, otherwise an
			// empty one.
			return GetSingle<T[]>() ?? new T[] {};
		}
	}
}
