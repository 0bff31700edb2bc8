/*
 * Disposable project manifest that can be built and written, and validated against the current or
 * a given SchemaVersion. It can also say whether an integer schema version is checkable, and it
 * issues file whitelist scopes.
 */
using System;
using RtuAdmin.App.Migration;

namespace RtuAdmin.App.Framework.Security
{
    public interface IProjectManifest : IDisposable, IFileSecurityWhitelist
    {
        bool Validate(SchemaVersion schemaVersion);
        bool Validate();
        void BuildAndWrite();
        bool CanValidate(int schemaVersion);
    }
}
