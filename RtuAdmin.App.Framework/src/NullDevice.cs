/*
 * Placeholder IDevice whose plain properties keep whatever is assigned, while every parameter read
 * and write throws NotImplementedException. Code holding one may use Name, Number, ParentId and
 * Project, but must not reach the parameter methods.
 */
using System;

namespace RtuAdmin.App.Framework
{
    public class NullDevice : IDevice
    {
        public string Name { get; set; }

        /// <summary>
        /// The private setter is never called here, so Id stays 0.
        /// </summary>
        public int Id { get; private set; }

        public int? Number { get; set; }

        public int ParentId { get; set; }

        public IProject Project { get; set; }


        /// <summary>
        /// Every getter overload throws, including those that take a default value, so the default
        /// is never returned in its place.
        /// </summary>
        public string GetParam(string paramName, int processorId)
        {
            throw new NotImplementedException();
        }

        public string GetParam(string paramName, string defaultVal)
        {
            throw new NotImplementedException();
        }

        public int GetIntParam(string paramName, int defaultVal)
        {
            throw new NotImplementedException();
        }

        public int GetIntParam(string paramName, int defaultVal, int processorId)
        {
            throw new NotImplementedException();
        }

        public int GetIntParam(string paramName, int defaultVal, int processorId, bool defaultOK)
        {
            throw new NotImplementedException();
        }

        public char GetCharProperty(string name, int itemNum, int processorId)
        {
            throw new NotImplementedException();
        }

        public bool GetMaskProperty(string name, int itemNum, int processorid)
        {
            throw new NotImplementedException();
        }

        public bool GetBoolParam(string paramName, bool defaultVal)
        {
            throw new NotImplementedException();
        }

        public bool GetBoolParam(string paramName, bool defaultVal, int processorId)
        {
            throw new NotImplementedException();
        }

        public string GetParam(string paramName)
        {
            throw new NotImplementedException();
        }

        public uint GetUintParam(string paramName, uint defaultVal)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The setters throw too, so nothing passed through the parameter API is kept.
        /// </summary>
        public void SetBoolParam(string paramName, bool value, int processorId)
        {
            throw new NotImplementedException();
        }

        public void SetIntParam(string paramName, int value)
        {
            throw new NotImplementedException();
        }

        public void SetIntParam(string paramName, int value, int processorId)
        {
            throw new NotImplementedException();
        }

        public void SetParam(string paramName, object value)
        {
            throw new NotImplementedException();
        }

        public void SetParam(string paramName, object value, int processorId)
        {
            throw new NotImplementedException();
        }

        public void SetUintParam(string paramName, uint value)
        {
            throw new NotImplementedException();
        }
    }
}
