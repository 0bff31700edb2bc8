using System;

namespace Zalnemex.Utilities
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Runs the action on the object and returns the object, so calls can be chained.
        /// </summary>
        public static T Apply<T>(this T target, Action<T> action)
        {
            action(target);
            return target;
        }
    }
}
