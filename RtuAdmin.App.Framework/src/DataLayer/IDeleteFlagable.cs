/*
 * Lets an object be marked or unmarked as deleted through Deleted.
 */
namespace RtuAdmin.App.Framework.DataLayer
{
    public interface IDeleteFlagable
    {
        bool Deleted { get; set; }
    }
}
