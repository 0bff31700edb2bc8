/*
 * Creates a T, with an optional untyped parameter that defaults to null.
 */
namespace RtuAdmin.App.Framework
{
    public interface IFactory<out T>
    {
        T Create(object param = null);
    }
}
