/*
 * IDispatcher that does nothing: Invoke and BeginInvoke drop the action without running it, and
 * InvokeRequired reports false.
 */
using System;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.DotNetInterop
{
  public class NullDispatcher : IDispatcher
  {
    #region IDispatcher Members

    public void Invoke(Action action)
    {
    }

    public void BeginInvoke(Action action)
    {
    }

    public bool InvokeRequired
    {
      get { return false; }
    }

    #endregion
  }
}
