/*
 * Branding for the toolbox: images, texts and names for the application, the about view, RTU
 * types, modules, ports and protocols. These are backed by a string-keyed store of entries that
 * Read and Write load and save. Typed getters return a caller-given default, and the remaining
 * members have the same shapes as those of Dictionary<string, string>.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using NWorkflow = IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.App.Framework
{
    public interface IToolboxBranding
    {
        /// <summary>
        /// Bitmap, rectangle and text for the about view; the text properties that follow are
        /// read-only strings.
        /// </summary>
        Bitmap AboutBitmap { get; }
        Rectangle AboutRectangle { get; }
        string AboutText { get; }
        string BaseProtocol { get; }
        string BaseProtocolPrefix { get; }
        bool BaseProtocolShow { get; }
        string Cp30 { get; }
        string G30 { get; }
        string MC30MC31 { get; }
        string MC31 { get; }
        string Mc30 { get; }
        string ProjectFile { get; }
        string RtuFolder { get; }
        string ShortBaseProtocol { get; }
        bool ShowVersionInTitle { get; }
        Icon ApplicationIcon { get; }
        string ApplicationName { get; }
        string ApplicationVersion { get; }
        string Copyright { get; }
        string Website { get; }
        Bitmap WorkspaceBitmap { get; }
        /// <summary>
        /// Comparer, Count, Keys, Values and the indexer match Dictionary&lt;string, string&gt;, so
        /// entries can be read and written by key.
        /// </summary>
        IEqualityComparer<string> Comparer { get; }
        int Count { get; }
        Dictionary<string, string>.KeyCollection Keys { get; }
        Dictionary<string, string>.ValueCollection Values { get; }
        string this[string key] { get; set; }

        /// <summary>
        /// DisplayableModules and DisplayablePorts return int arrays per RtuTypes value. The module
        /// lookups turn an RTUModuleType into a long, normal or short name.
        /// </summary>
        int[] DeveloperPorts();
        int[] DisplayableModules(RtuTypes rtuType);
        int[] DisplayablePorts(RtuTypes rtuType);
        string GetModuleLongName(RTUModuleType componentType);
        string GetModuleName(RTUModuleType componentType);
        string GetModuleShortName(RTUModuleType componentType);
        string GetPort(RTUPortType portType);
        /// <summary>
        /// defaultName is the name the caller supplies for the given RtuTypes value.
        /// </summary>
        string GetRtu(RtuTypes rtuType, string defaultName);
        int[] Protocols();
        /// <summary>
        /// Image and icon loaded by file name.
        /// </summary>
        Bitmap GetBitmap(string filename);
        Icon GetIcon(string filename);
        void Read();
        void Write();
        /// <summary>
        /// Typed reads of an entry, each with a caller-given default value; GetInts returns an
        /// array.
        /// </summary>
        string Get(string key, string defaultVal);
        int GetInt(string key, int defaultVal);
        int[] GetInts(string key, int[] defaultVals);
        void Add(string key, string value);
        void Clear();
        bool ContainsKey(string key);
        bool ContainsValue(string value);
        Dictionary<string, string>.Enumerator GetEnumerator();
        /// <summary>
        /// GetObjectData and OnDeserialization have the same shapes as the serialization hooks on
        /// Dictionary&lt;string, string&gt;.
        /// </summary>
        void GetObjectData(SerializationInfo info, StreamingContext context);
        void OnDeserialization(object sender);
        bool Remove(string key);
        bool TryGetValue(string key, out string value);
    }
}
