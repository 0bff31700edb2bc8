namespace RtuAdmin.PortPassThrus.SelectionConditions
{
    using RtuAdmin.App.Framework.Context;
    using RtuAdmin.App.Utilities;

    /// <summary>
    ///     Defines the interface to determine whether to include a View in the layout, or to ignore it
    /// </summary>
    public interface ISelectionCondition : IChangeListener<SelectedContextChangedEvent>
    {
        /// <summary>
        ///     Gets a value indicating whether is satisfied.
        /// </summary>
        bool IsSatisfied { get; }
    }
}
