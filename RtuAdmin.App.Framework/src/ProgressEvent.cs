/*
 * A progress report made of a message and a completion fraction, with value equality over both
 * fields.
 */
namespace RtuAdmin.App.Framework
{
    public class ProgressEvent
    {
        public string Message { get; set; }

        public double Progress { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact same runtime type, so a ProgressEvent never equals an instance of
            // a derived class such as TransactionProgress.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((ProgressEvent) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((Message != null ? Message.GetHashCode() : 0)*397) ^ Progress.GetHashCode();
            }
        }

        public override string ToString()
        {
            // P2 multiplies by 100 and shows two decimals, so Progress 0.5 prints as 50.00 with a
            // percent sign.
            return $"Progress: '{Message}', {Progress:P2} completed.";
        }

        protected bool Equals(ProgressEvent other)
        {
            return string.Equals(Message, other.Message) && Progress.Equals(other.Progress);
        }

        protected virtual void OnCompleted()
        {
            // 1.0 is full completion on the 0-to-1 scale that the P2 formatting assumes.
            Progress = 1.0;
        }
    }
}
