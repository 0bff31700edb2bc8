/*
 * Two yes/no checks made on a project path of type T.
 */
namespace RtuAdmin.App.Framework
{
    public interface IAuthoriser<T>
    {
        bool Allow(T projectPath);
        bool ContainsG30(T projectPath);
    }
}
