/*
 * Read-only view of a project collection: loading and busy flags plus an ICommandQueue from the
 * synchronisation namespace.
 */
using System.Diagnostics.CodeAnalysis;
using RtuAdmin.App.Framework.Synchronisation;

namespace RtuAdmin.App
{
    public interface IProjectCollection
    {
        bool IsLoading { get; }
        ICommandQueue CommandQueue { get; }
        bool IsBusy { get; }
    }
}
