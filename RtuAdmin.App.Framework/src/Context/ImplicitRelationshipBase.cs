/*
 * Gives relationship rules two building blocks: reading a value from each selected TChild, and
 * adding type-T candidates to a ContextSelection while reporting whether anything new was added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RtuAdmin.App.Framework.Subscriptions;

namespace RtuAdmin.App.Framework.Context
{
	public class ImplicitRelationshipBase<T>
	{
		protected static bool SelectDistinct(ContextSelection selection, IEnumerable<T> candidates)
		{
			// Example: candidates [A, A, B] with A already selected leave [B]; the result is true
			// only when such a remainder exists.
			var newSelections = candidates.Distinct().Except(selection.GetSelected<T>()).ToArray();
			if (newSelections.Length > 0)
			{
				selection.AddSelected(newSelections);
			}
			return newSelections.Length > 0;
		}

		protected static IEnumerable<T> GetPropertyFromSelected<TChild>(ContextSelection selection, Func<TChild, T> selector)
		{
			var selectedItems = selection.GetSelected<TChild>();
			return selectedItems.Length <= 0 ? new T[] {} : selectedItems.Select(selector);
		}
	}
}
