/*
 * Progress event that also carries a TransactionState, with equality, hash code and text extended
 * to include it.
 */
namespace RtuAdmin.App.Framework.Transactions
{
    public class TransactionProgress : ProgressEvent
    {
        public override bool Equals(object obj)
        {
            // Other types go to the base Equals, whose exact-type check rejects them.
            if (obj is TransactionProgress)
            {
                return Equals((TransactionProgress) obj);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (base.GetHashCode() * 397) ^ (int) State;
            }
        }

        public override string ToString()
        {
            return $"{State}, {base.ToString()}";
        }

        protected bool Equals(TransactionProgress other)
        {
            return base.Equals(other) && (State == other.State);
        }

        public TransactionState State { get; set; }

        protected override void OnCompleted()
        {
            // Completion sets Progress to 1.0 as well as the Completed state.
            base.OnCompleted();
            State = TransactionState.Completed;
        }
    }
}
