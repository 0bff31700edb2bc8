/*
 * Unknown is 0 and the default; Executing, InProgress and Transferring are aliases holding
 * Running's value.
 */
namespace RtuAdmin.App.Framework.Transactions
{
    public enum TransactionState
    {
        Unknown,
        Running,
        Completed,
        Executing = Running,
        InProgress = Running,
        Transferring = Running
    }
}
