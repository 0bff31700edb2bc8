using System;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// The application's time source; Clock can shift or scale it.
    /// </summary>
    public interface IClock
    {
        DateTime Now { get; }

        DateTime UtcNow { get; }
    }
}
