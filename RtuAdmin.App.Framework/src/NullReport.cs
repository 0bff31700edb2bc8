/*
 * IReport that discards every error, warning and exception it is given; Errors and Warnings return
 * a new empty array on each read, and Show does nothing.
 */
using System;

namespace RtuAdmin.App.Framework
{
    public class NullReport : IReport
    {
        public void Error(string format, params object[] args)
        {
        }

        public void Warn(string format, params object[] args)
        {
        }

        public void ErrorException(string message, Exception exception)
        {
        }

        public String[] Errors
        {
            get { return new string[0]; }
        }

        public String[] Warnings
        {
            get { return new string[0]; }
        }

        public void Show()
        {
        }
    }
}
