// Stand-in for the NDependencyInjection library (not served by any package registry): written
// from the calls the program makes.
using System;

namespace NDependencyInjection
{
    /// <summary>
    /// Marks the constructor the container uses when a class has more than one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor)]
    public class InjectionConstructorAttribute : Attribute
    {
    }
}
