// Stand-in for WPF's System.Windows.ResourceDictionary (PresentationFramework): see Application.cs.
using System;
using System.Collections.ObjectModel;

namespace System.Windows
{
    /// <summary>
    /// A dictionary given a Source keeps the address only; nothing is read from it.
    /// </summary>
    public class ResourceDictionary
    {
        public Collection<ResourceDictionary> MergedDictionaries { get; } = new Collection<ResourceDictionary>();

        public Uri Source { get; set; }
    }
}
