/*
 * Generic tree node contract exposing its model of type TModel and a Close method.
 */
using RtuAdmin.App.Framework.ModelLayer.Models;

namespace RtuAdmin.App.ProjectTree
{
    public interface IModelNode<TModel>
    {
        TModel Model { get; }
        void Close();
    }
}
