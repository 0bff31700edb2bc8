/*
 * Running state; Stopped is an alias of Closed, and the default is Unknown.
 */
namespace RtuAdmin.App.Framework
{
    public enum RunningState
    {
        Unknown = 0,
        Running = 1,
        Closed = 2,
        Stopped = Closed,
        Starting = 3
    }
}
