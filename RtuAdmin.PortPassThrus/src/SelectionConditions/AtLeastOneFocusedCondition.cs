namespace RtuAdmin.PortPassThrus.SelectionConditions
{
    using RtuAdmin.App.Framework.Context;

    /// <summary>
    ///     Satisfied while one or more items of type T have the focus.
    /// </summary>
    public class AtLeastOneFocusedCondition<T> : ISelectionCondition where T : class
    {
        public bool IsSatisfied { get; private set; }

        public void OnChange(SelectedContextChangedEvent state)
        {
            IsSatisfied = state.FocusedItems.Get<T>().Length > 0;
        }
    }
}
