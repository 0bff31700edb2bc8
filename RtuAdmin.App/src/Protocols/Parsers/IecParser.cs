/*
 * An empty parser class with no fields, properties or recognition logic.
 */
namespace  RtuAdmin.App.Protocols.Parsers
{
    class IecParser
    {
        public IecParser()
        {
        }
    }
}
