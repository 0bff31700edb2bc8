/*
 * Contract for pausing and resuming change notices, either by explicit hold and resume calls or by
 * a disposable update scope, and for raising a collection-changed notice on demand.
 */
using System;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public interface IHoldableNotifier
    {
        IDisposable GetUpdateScope();
        void HoldNotifications();
        void ResumeNotifications();
        void NotifyCollectionChanged();
    }
}
