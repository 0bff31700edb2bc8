/*
 * Adapts a supplied Action<Delegate> to IDispatcher: Invoke hands the action to it, BeginInvoke
 * throws NotSupportedException, and InvokeRequired always reports true.
 */
using System;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.DotNetInterop
{
  public class DelegatingDispatcher : IDispatcher
  {
    private readonly Action<Delegate> _invoke;

    public DelegatingDispatcher(Action<Delegate> invoke)
    {
      _invoke = invoke;
    }

    #region IDispatcher Members

    public void Invoke(Action action)
    {
      _invoke(action);
    }

    public void BeginInvoke(Action action)
    {
      throw new NotSupportedException();
    }

    public bool InvokeRequired
    {
      get { return true; }
    }

    #endregion
  }
}
