using System.Runtime.Serialization;

namespace RtuAdmin.App.Framework.DataLayer
{
    /// <summary>
    /// Restoring owner: 
    /// * Must signal sub-objects to make restore copies
    /// * Must signal sub-objects to restore
    /// * Must signal sub-objects to discard restore copies
    /// </summary>
    public interface IRestorable<T>
    {
        /// <summary>
        /// The image is the snapshot that RestoreFrom later reapplies.
        /// </summary>
        T GetImage();
        /// <summary>
        /// The StreamingContext is handed in by the caller rather than created here.
        /// </summary>
        void RestoreFrom(T image, StreamingContext context);
    }
}
