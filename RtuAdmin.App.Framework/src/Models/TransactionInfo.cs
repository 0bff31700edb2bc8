namespace RtuAdmin.App.Framework.Models
{
    /// <summary>
    /// Describes the transaction a transaction model runs.
    /// </summary>
    public class TransactionInfo
    {
    }
}
