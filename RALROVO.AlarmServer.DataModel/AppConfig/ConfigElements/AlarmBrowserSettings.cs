/*
 * Describes the alarm browser's configuration section, read through System.Configuration. Each
 * getter looks up its value in the base property bag by the same constant its
 * ConfigurationProperty attribute uses, so the two must stay identical or the lookup fails.
 * Missing scalar attributes fall back to false or to an empty string. The three nested settings
 * are optional sub-elements with their own defaults.
 */
using System.Configuration;

namespace RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements
{
    public class AlarmBrowserSettings : ConfigurationSection
    {
        private const string ATTRIBUTE_SIMPLEVIEWMODE               = "simpleViewMode";
        private const string ATTRIBUTE_URI                          = "uri";
        private const string ATTRIBUTE_USERNAME                     = "userName";
        private const string ATTRIBUTE_PASSWORD                     = "password";
        private const string ATTRIBUTE_LOADSETINGSONSTARTUP         = "loadSettingsOnStartup";
        private const string ATTRIBUTE_ALARMFULLSCREENWINDOWSETTINGS= "alarmFullscreenWindowSettings";
        private const string ATTRIBUTE_MESSAGELOGSETTINGS           = "messageLogSettings";
        private const string ATTRIBUTE_STATUSBARSETTINGS            = "statusBarSettings";

        [ConfigurationProperty(ATTRIBUTE_SIMPLEVIEWMODE, DefaultValue= false, IsRequired=false)]
        public bool SimpleViewMode
        {
            get { return (bool)base[ATTRIBUTE_SIMPLEVIEWMODE]; }
        }

        /// <summary>
        /// A missing attribute yields an empty string, not null, so an unset address shows up as
        /// empty text.
        /// </summary>
        [ConfigurationProperty(ATTRIBUTE_URI, DefaultValue= "", IsRequired=false)]
        public string Uri
        {
            get { return (string)base[ATTRIBUTE_URI]; }
        }

        [ConfigurationProperty(ATTRIBUTE_USERNAME, DefaultValue= "", IsRequired=false)]
        public string UserName
        {
            get { return (string)base[ATTRIBUTE_USERNAME]; }
        }

        [ConfigurationProperty(ATTRIBUTE_PASSWORD, DefaultValue= "", IsRequired=false)]
        public string Password
        {
            get { return (string)base[ATTRIBUTE_PASSWORD]; }
        }

        [ConfigurationProperty(ATTRIBUTE_LOADSETINGSONSTARTUP, DefaultValue= false, IsRequired=false)]
        public bool LoadSettingsOnStartup
        {
            get { return (bool)base[ATTRIBUTE_LOADSETINGSONSTARTUP]; }
        }

        /// <summary>
        /// Element-typed configuration properties are created by the framework even when the tag is
        /// absent, so this getter returns an element that carries its own defaults rather than
        /// null.
        /// </summary>
        [ConfigurationProperty(ATTRIBUTE_ALARMFULLSCREENWINDOWSETTINGS, DefaultValue = null, IsRequired = false)]
        public AlarmFullscreenWindowSettings AlarmFullscreenWindowSettings
        {
            get { return (AlarmFullscreenWindowSettings)base[ATTRIBUTE_ALARMFULLSCREENWINDOWSETTINGS]; }
        }

        [ConfigurationProperty(ATTRIBUTE_MESSAGELOGSETTINGS, DefaultValue = null, IsRequired = false)]
        public MessageLogSettings MessageLogSettings
        {
            get { return (MessageLogSettings)base[ATTRIBUTE_MESSAGELOGSETTINGS]; }
        }

        [ConfigurationProperty(ATTRIBUTE_STATUSBARSETTINGS, DefaultValue = null, IsRequired = false)]
        public StatusBarSettings StatusBarSettings
        {
            get { return (StatusBarSettings)base[ATTRIBUTE_STATUSBARSETTINGS]; }
        }
    }
}
