namespace RtuAdmin.Framework.Protocols
{
    /// <summary>
    /// The parameter store of one protocol of an RTU, as the protocol settings read and write it.
    /// </summary>
    public interface IProtocol
    {
        bool GetBoolParam(string paramName, bool defaultVal);

        int GetIntParam(string paramName, int defaultVal);

        uint GetUintParam(string paramName, uint defaultVal);

        string GetParam(string paramName);

        string GetParam(string paramName, string defaultVal);

        string GetParam(string paramName, int processorId);

        void SetParam(string paramName, object value);

        void SetIntParam(string paramName, int value);

        void SetUintParam(string paramName, uint value);
    }
}
