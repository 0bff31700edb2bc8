/*
 * Command with a priority and an execute guard; TokenEquals matches it against the tokens that
 * queue calls take.
 */
namespace RtuAdmin.App.Framework.Synchronisation
{
    public interface ISynchronisedCommand
    {
        CommandQueuePriority Priority { get; }

        bool CanExecute { get; }

        void Execute();

        bool TokenEquals(object other);
    }
}
