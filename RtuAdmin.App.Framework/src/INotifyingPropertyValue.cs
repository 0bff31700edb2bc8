/*
 * Holds a value of T; SilentUpdate is a second way to set it besides Value.
 */
namespace RtuAdmin.App.Framework
{
    public interface INotifyingPropertyValue<T>
    {
        T Value { get; set; }
        void SilentUpdate(T value);
    }
}
