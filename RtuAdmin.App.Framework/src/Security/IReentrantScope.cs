/*
 * Disposable scope that is entered and left through explicit calls.
 */
using System;

namespace RtuAdmin.App.Framework.Security
{
    public interface IReentrantScope : IDisposable
    {
        void Enter();
        void Leave();
    }
}
