/*
 * Reads one alarmPoint element. Its id attribute is required, and AlarmPoints uses it as the key
 * through GetElementKey.
 */
using System.Configuration;

namespace RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements
{
    public class AlarmPoint : ConfigurationElement
    {
        public const string NODE_NAME = "alarmPoint";

        private const string ATTRIBUTE_ID = "id";

        [ConfigurationProperty(ATTRIBUTE_ID, DefaultValue = "", IsRequired = true, IsKey = true)]
        public string Id
        {
            get { return (string)base[ATTRIBUTE_ID]; }
        }
    }
}
