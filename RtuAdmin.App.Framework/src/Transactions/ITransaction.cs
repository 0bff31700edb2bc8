/*
 * Identified, named transaction that can be started and stopped, and is told its outcome and a
 * message when it completes.
 */
using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.Transactions
{
    public interface ITransaction
    {
        int Id { get; }
        string Name { get; }
        void OnCompleted(Outcome outcome, string message);
        void Start();
        void Stop();
    }
}
