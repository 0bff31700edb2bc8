/*
 * Pairs an untyped value with a flag saying whether it changed. The constructor sets both, and
 * both fields stay public and writable.
 */
#region Using Directives

using System;

#endregion

namespace Zalnemex.Protocols.Kf.Kingfisher
{
  public class IOValueTemp
  {
    #region Constructors

    public IOValueTemp(Object value, Boolean valueChanged)
    {
      this.Value = value;
      this.ValueChanged = valueChanged;
    }

    #endregion

    #region Fields

    public Object Value;

    public Boolean ValueChanged;

    #endregion
  }
}
