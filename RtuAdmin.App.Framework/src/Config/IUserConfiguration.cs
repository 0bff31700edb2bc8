/*
 * Disposable per-user configuration at a path, giving typed sections by name and saving changes;
 * section types need a parameterless constructor.
 */
using System;
using System.Configuration;

namespace RtuAdmin.App.Framework.Config
{
    public interface IUserConfiguration : IDisposable
    {
        string Path { get; }
        T GetSection<T>(string name) where T : ConfigurationSection, new();
        void Save();
    }
}
