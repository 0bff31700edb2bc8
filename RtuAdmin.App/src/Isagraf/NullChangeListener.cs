/*
 * Change listeners for one or two arguments whose OnChange does nothing, so they can be passed
 * wherever changes should be ignored.
 */
namespace RtuAdmin.App.Isagraf
{
    public class NullChangeListener<T> : RtuAdmin.App.Utilities.IChangeListener<T>
    {
        public void OnChange(T state)
        {
        }
    }

    public class NullChangeListener<T1, T2> : RtuAdmin.App.Utilities.IChangeListener<T1, T2>
    {
        public void OnChange(T1 sender, T2 state)
        {
        }
    }
}
