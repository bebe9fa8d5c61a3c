/*
 * Maps the hideAckButtons and wakeUpMonitor attributes of the fullscreen-window sub-element to
 * booleans. When an attribute is absent, the acknowledge buttons stay visible (false) and the
 * monitor wake flag defaults to true.
 */
using System.Configuration;

namespace RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements
{
    public class AlarmFullscreenWindowSettings : ConfigurationElement
    {
        public const string NODE_NAME = "alarmFullscreenWindowSettings";

        private const string ATTRIBUTE_HIDEACKBUTTONS   = "hideAckButtons";
        private const string ATTRIBUTE_WAKEUPMONITOR    = "wakeUpMonitor";

        [ConfigurationProperty(ATTRIBUTE_HIDEACKBUTTONS, DefaultValue= false, IsRequired=false, IsKey=true)]
        public bool HideAckButtons
        {
            get { return (bool)base[ATTRIBUTE_HIDEACKBUTTONS]; }
        }

        [ConfigurationProperty(ATTRIBUTE_WAKEUPMONITOR, DefaultValue = true, IsRequired = false, IsKey = false)]
        public bool WakeUpMonitor
        {
            get { return (bool)base[ATTRIBUTE_WAKEUPMONITOR]; }
        }
    }
}
