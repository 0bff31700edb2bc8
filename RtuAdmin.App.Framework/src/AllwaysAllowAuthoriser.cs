/*
 * Authoriser that allows every project path and reports ContainsG30 as false for every path.
 */
namespace RtuAdmin.App.Framework
{
    public class AllwaysAllowAuthoriser<T> : IAuthoriser<T>
    {
        public bool Allow(T projectPath)
        {
            return true;
        }

        public bool ContainsG30(T projectPath)
        {
            return false;
        }
    }
}
