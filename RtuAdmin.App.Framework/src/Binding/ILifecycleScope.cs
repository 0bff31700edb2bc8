/*
 * Reports through IsActive whether the scope it represents is still live.
 */
namespace RtuAdmin.App.Framework.Binding
{
    public interface ILifecycleScope
    {
        bool IsActive { get; }
    }
}
