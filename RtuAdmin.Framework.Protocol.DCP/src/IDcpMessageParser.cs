/*
 * Loads a DCP response from text or bytes and reads its fields as typed values.
 */
namespace RtuAdmin.Framework.Protocol.DCP
{
    public interface IDcpMessageParser
    {
        int FieldsCount { get; }
        bool HasDelimiter { get; }
        
        void Load(string text);
        
        T Get<T>();
        
        void Load(byte[] response);
    }
}
