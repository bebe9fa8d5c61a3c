/*
 * Parses alarmPoint child tags into a keyed collection. ElementName and IsElementName tell the
 * parser which tags are items. CreateNewElement supplies an empty AlarmPoint for the parser to
 * fill, and GetElementKey keys each item by its id.
 */
using System.Configuration;

namespace RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements
{
    [ConfigurationCollection(typeof(AlarmPoint), AddItemName=AlarmPoint.NODE_NAME)]
    public class AlarmPoints : ConfigurationElementCollection
    {
        public const string NODE_NAME = "alarmPoints";

        protected override string ElementName
        {
            get { return AlarmPoint.NODE_NAME; }
        }

        protected override bool IsElementName(string elementName)
        {
            return AlarmPoint.NODE_NAME == elementName;
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new AlarmPoint();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The as-cast gives null for any other element type, and reading Id then throws.
            return (element as AlarmPoint).Id;
        }
    }
}
