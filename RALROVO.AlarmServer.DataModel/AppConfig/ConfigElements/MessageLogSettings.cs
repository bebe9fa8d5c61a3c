/*
 * Exposes the path attribute of the messageLogSettings element, which defaults to an empty string
 * when the attribute is missing.
 */
using System.Configuration;

namespace RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements
{
    public class MessageLogSettings : ConfigurationElement
    {
        public const string NODE_NAME = "messageLogSettings";

        private const string ATTRIBUTE_PATH = "path";

        [ConfigurationProperty(ATTRIBUTE_PATH, DefaultValue = "", IsRequired = false, IsKey = true)]
        public string Path
        {
            get { return (string)base[ATTRIBUTE_PATH]; }
        }
    }
}
