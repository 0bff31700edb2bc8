/*
 * Progress view that does nothing, for running transactions without a visible window.
 * InvokeRequired is always false, so callers run view calls directly. Dispatcher hands out a new
 * NullDispatcher on each read, and Handle stays IntPtr.Zero because nothing sets it.
 */
using System;
using System.Windows.Forms;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DotNetInterop;
using RtuAdmin.App.Framework.Presenters;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Views
{
    public class NullTransactionProgressView: IProgressView
    {
        public void Close()
        {
        }


        public IDispatcher Dispatcher => new NullDispatcher();
        public bool InvokeRequired => false;
        public IntPtr Handle { get; private set; }


        public void IndicateError(string errors)
        {
        }

        public void SetCaption(string text)
        {
        }

        public void SetListeners(IViewListener listener)
        {
        }

        public void SetProgress(double percentage)
        {
        }

        public void SetProgressBarToMarqueeStyle()
        {
        }

        public void SetStatusText(string text)
        {
        }

        public void ShowOkButton()
        {
        }

        public void ShowView(IOwningWindow parent, ILogger logger)
        {
        }
    }
}
