/*
 * An IDisposable whose Dispose does nothing, used as an empty update scope.
 */
#region Imports

using System;

#endregion

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public class NullDisposable : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
