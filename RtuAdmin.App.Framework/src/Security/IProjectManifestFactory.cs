/*
 * Creates a project manifest for a project path, with an ISynchronizeInvoke to marshal calls onto
 * a thread.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace RtuAdmin.App.Framework.Security
{
    public interface IProjectManifestFactory
    {
        IProjectManifest Create(string projectPath, ISynchronizeInvoke dispatcher);
    }
}
