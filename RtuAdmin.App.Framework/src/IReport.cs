/*
 * Collects errors and warnings from format strings and arguments, exposes them as arrays, and
 * displays itself through Show.
 */
using System;
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework
{
    public interface IReport
    {
        string[] Errors { get; }
        string[] Warnings { get; }

        void Error(string format, params object[] args);
        void Warn(string format, params object[] args);
        void ErrorException(string message, Exception exception);
        void Show();
    }
}
