/*
 * Reads the alarmBrowserSettings section of the application configuration once, on first access to
 * Current, and keeps the values for the life of the process. Simple values are copied into
 * properties with private setters, and the nested elements are wrapped in the DataModel settings
 * objects. Failures never escape the constructor: they set Error to true, and the properties that
 * were not yet assigned keep their default values.
 */
using System;
using System.Configuration;
using RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements;

using RALROVO.AlarmServer.Shared.Data;

namespace RALROVO.AlarmServer.Browser
{
    /// <summary>
    /// Singleton class lazily loading the application configuration
    /// </summary>
    public sealed class AppConfig
    {
        public static AppConfig Current
        {
            get
            {
                // volatile on m_Current ensures that a thread which skips the lock still sees a
                // fully built instance.
                if (m_Current == null)                      // First check (no locking)
                {
                    // The lock ensures that only one thread runs the constructor when several
                    // threads arrive at the same time.
                    lock (m_SyncRoot)
                    {
                        if (m_Current == null)              // Second check (with locking)
                        {
                            m_Current = new AppConfig();
                        }
                    }
                }
                return m_Current;
            }
        }
        
        private bool m_SimpleViewMode;
        public bool SimpleViewMode
        {
            get
            {
                return m_SimpleViewMode;
            }
            private set
            {
                m_SimpleViewMode = value;
            }
        }

        private string m_Uri;
        public string Uri
        {
            get
            {
                return m_Uri;
            }
            private set
            {
                m_Uri = value;
            }
        }

        private string m_UserName;
        public string UserName
        {
            get
            {
                return m_UserName;
            }
            private set
            {
                m_UserName = value;
            }
        }

        private string m_Password;
        public string Password
        {
            get
            {
                return m_Password;
            }
            private set
            {
                m_Password = value;
            }
        }

        private bool m_LoadSettingsOnStartup;
        public bool LoadSettingsOnStartup
        {
            get
            {
                return m_LoadSettingsOnStartup;
            }
            private set
            {
                m_LoadSettingsOnStartup = value;
            }
        }

        private DataModel.AppConfig.StatusBarSettings m_StatusBarSettings;
        public DataModel.AppConfig.StatusBarSettings StatusBarSettings
        {
            get
            {
                return m_StatusBarSettings;
            }
            private set
            {
                m_StatusBarSettings = value;
            }
        }

        private DataModel.AppConfig.AlarmFullscreenWindowSettings m_AlarmFullscreenWindowSettings;
        public DataModel.AppConfig.AlarmFullscreenWindowSettings AlarmFullscreenWindowSettings
        {
            get
            {
                return m_AlarmFullscreenWindowSettings;
            }
            private set
            {
                m_AlarmFullscreenWindowSettings = value;
            }
        }

        private DataModel.AppConfig.MessageLogSettings m_MessageLogSettings;
        public DataModel.AppConfig.MessageLogSettings MessageLogSettings
        {
            get
            {
                return m_MessageLogSettings;
            }
            private set
            {
                m_MessageLogSettings = value;
            }
        }

        private bool m_Error;
        public bool Error
        {
            get
            {
                return m_Error;
            }
            private set
            {
                m_Error = value;
            }
        }

        /// <summary>
        /// Private, so Current is the only way to get an instance.
        /// </summary>
        private AppConfig()
        {
            try
            {
                // The as cast gives null when the section is missing or has another type; a
                // malformed section throws from GetSection and ends up in the catch.
                AlarmBrowserSettings settings = ConfigurationManager.GetSection("alarmBrowserSettings") as AlarmBrowserSettings;

                if (settings == null)
                {
                    // A missing section leaves every other property at its default, false or null.
                    this.Error = true;
                    return;
                }

                // Properties are assigned one by one; if, for example, building StatusBarSettings
                // throws, AlarmFullscreenWindowSettings stays set while StatusBarSettings and
                // MessageLogSettings stay null.
                this.SimpleViewMode = settings.SimpleViewMode;
                this.Uri = settings.Uri;
                this.UserName = settings.UserName;
                this.Password = settings.Password;
                this.LoadSettingsOnStartup = settings.LoadSettingsOnStartup;

                this.AlarmFullscreenWindowSettings = new DataModel.AppConfig.AlarmFullscreenWindowSettings(settings.AlarmFullscreenWindowSettings);
                this.StatusBarSettings = new DataModel.AppConfig.StatusBarSettings(settings.StatusBarSettings);
                this.MessageLogSettings = new DataModel.AppConfig.MessageLogSettings(settings.MessageLogSettings);

                // Reached only when every step above succeeded.
                this.Error = false;
            }
            catch
            {
                // Catches every exception type, so reading Current does not throw for
                // configuration problems.
                this.Error = true;
            }
        }

        /// <summary>
        /// A static lock object used only for the double-checked creation in Current.
        /// </summary>
        private static object m_SyncRoot = new object();
        private static volatile AppConfig m_Current;
    }
}
