/*
 * Defines the status bar configuration tree. StatusBarSettings holds a statusBarNotificationGroups
 * collection, each statusBarNotificationGroup is keyed by its required name, and each group holds
 * an alarmPoints collection. The group collection follows the same pattern as AlarmPoints: it
 * names its item tag and creates empty items for the parser to fill.
 */
using System.Configuration;

namespace RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements
{
    public class StatusBarNotificationGroup : ConfigurationElement
    {
        public const string NODE_NAME = "statusBarNotificationGroup";

        private const string ATTRIBUTE_NAME = "name";

        [ConfigurationProperty(ATTRIBUTE_NAME, DefaultValue = "", IsRequired = true)]
        public string Name
        {
            get { return (string)base[ATTRIBUTE_NAME]; }
        }

        /// <summary>
        /// The nested tag name comes from the collection's own constant, so the tag and the
        /// property lookup below share one string.
        /// </summary>
        [ConfigurationProperty(RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements.AlarmPoints.NODE_NAME, IsRequired = false, DefaultValue = null)]
        public AlarmPoints AlarmPoints
        {
            get { return (AlarmPoints)base[RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements.AlarmPoints.NODE_NAME]; }
        }
    }

    [ConfigurationCollection(typeof(StatusBarNotificationGroup), AddItemName = RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements.StatusBarNotificationGroup.NODE_NAME)]
    public class StatusBarNotificationGroups : ConfigurationElementCollection
    {
        public const string NODE_NAME = "statusBarNotificationGroups";

        protected override string ElementName
        {
            get { return RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements.StatusBarNotificationGroup.NODE_NAME; }
        }

        protected override bool IsElementName(string elementName)
        {
            return RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements.StatusBarNotificationGroup.NODE_NAME == elementName;
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new StatusBarNotificationGroup();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Groups are identified by name, not by position.
            return (element as StatusBarNotificationGroup).Name;
        }
    }

    /// <summary>
    /// Has no NODE_NAME of its own; its tag name is the statusBarSettings attribute in
    /// AlarmBrowserSettings.
    /// </summary>
    public class StatusBarSettings : ConfigurationElement
    {
        [ConfigurationProperty(StatusBarNotificationGroups.NODE_NAME, IsRequired = false, DefaultValue = null)]
        public StatusBarNotificationGroups NotificationGroups
        {
            get { return (StatusBarNotificationGroups)base[StatusBarNotificationGroups.NODE_NAME]; }
        }
    }
}
