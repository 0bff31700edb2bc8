/*
 * Carries one change of the shared context to listeners: the current focused and selected objects,
 * plus the objects gaining or losing focus and the objects newly selected or dropped. Arrays
 * become ObjectsList through the implicit conversion, and only the current sets are fixed after
 * construction.
 */
namespace RtuAdmin.App.Framework.Context
{
	public class SelectedContextChangedEvent
	{
		public SelectedContextChangedEvent(object[] focusedItems, object[] gainingFocusItems, object[] loosingFocusItems, object[] selectedItems,
		                                   object[] newlySelectedItems, object[] deselectedItems)
		{
			SelectedItems = selectedItems;
			NewlySelectedItems = newlySelectedItems;
			DeselectedItems = deselectedItems;
			FocusedItems = focusedItems;
			GainingFocusItems = gainingFocusItems;
			LoosingFocusItems = loosingFocusItems;
		}

		public ObjectsList FocusedItems { get; private set; }
		public ObjectsList GainingFocusItems { get; set; }
		public ObjectsList LoosingFocusItems { get; set; }
		public ObjectsList SelectedItems { get; private set; }
		public ObjectsList NewlySelectedItems { get; set; }
		public ObjectsList DeselectedItems { get; set; }
	}
}
