/*
 * A store of named parameters for one device in a project, with typed getters and setters. Most
 * accessors come as overloads with and without a processor id and a default value.
 */
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework
{
    public interface IDevice
    {
        string Name { get; }
        int Id { get; }
        int? Number { get; set; }
        int ParentId { get; }

        IProject Project { get; }
        /// <summary>
        /// processorId picks which processor the parameter is read for, and defaultVal is the value
        /// the caller supplies as a fallback.
        /// </summary>
        string GetParam(string paramName, int processorId);
        string GetParam(string paramName, string defaultVal);

        int GetIntParam(string paramName, int defaultVal);
        int GetIntParam(string paramName, int defaultVal, int processorId);
        int GetIntParam(string paramName, int defaultVal, int processorId, bool defaultOK);
        /// <summary>
        /// Each of these two reads the item numbered itemNum of a named property, as a char or as a
        /// bool.
        /// </summary>
        char GetCharProperty(string name, int itemNum, int processorId);
        bool GetMaskProperty(string name, int itemNum, int processorid);

        bool GetBoolParam(string paramName, bool defaultVal);
        bool GetBoolParam(string paramName, bool defaultVal, int processorId);

        string GetParam(string paramName);

        uint GetUintParam(string paramName, uint defaultVal);

        /// <summary>
        /// The setters mirror the getters. SetParam takes object, so value types passed to it are
        /// boxed.
        /// </summary>
        void SetBoolParam(string paramName, bool value, int processorId);
        void SetIntParam(string paramName, int value);
        void SetIntParam(string paramName, int value, int processorId);
        void SetParam(string paramName, object value);
        void SetParam(string paramName, object value, int processorId);
        void SetUintParam(string paramName, uint value);
    }
}
