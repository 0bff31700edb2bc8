/*
 * Turns RTU configuration yaml text into an RtuConfiguration, matching camel-case keys. Any
 * exception, including one from a null string, returns a default RtuConfiguration, as does a
 * document that yields null.
 */
using System.IO;
using RtuAdmin.App.Framework.ProtocolDrivers.Framework.Capabilities;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework
{
    public class RtuConfigurationDeserializer
    {
        public RtuConfiguration Deserialize(string yaml)
        {
            try
            {
                var reader = new StringReader(yaml);
                // The true argument makes the deserializer ignore yaml keys that match no
                // property, instead of raising an error.
                var ymlDeserializer = new Deserializer(null, new CamelCaseNamingConvention(), true);
                var deserialized = ymlDeserializer.Deserialize<RtuConfiguration>(reader);
                return deserialized ?? new RtuConfiguration();
            }
            catch (System.Exception)
            {
                return new RtuConfiguration();
            }
        }
    }
}
