namespace RtuAdmin.PortPassThrus.SelectionConditions
{
    using RtuAdmin.App.Framework.Context;

    /// <summary>
    ///     Satisfied while exactly one item of type T has the focus.
    /// </summary>
    public class OneFocusedCondition<T> : ISelectionCondition where T : class
    {
        public bool IsSatisfied { get; private set; }

        public void OnChange(SelectedContextChangedEvent state)
        {
            IsSatisfied = state.FocusedItems.GetSingle<T>() != null;
        }
    }
}
