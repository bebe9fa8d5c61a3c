/*
 * Copies the two flags of a fullscreen-window configuration element into a plain object with
 * setters, so callers can change them at run time without the read-only configuration element.
 */
using RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements;

namespace RALROVO.AlarmServer.DataModel.AppConfig
{
    public class AlarmFullscreenWindowSettings
    {
        private bool m_HideAckButtons;
        private bool m_WakeUpMonitor;

        public bool HideAckButtons
        {
            get { return m_HideAckButtons; }
            set { m_HideAckButtons = value; }
        }

        public bool WakeUpMonitor
        {
            get { return m_WakeUpMonitor; }
            set { m_WakeUpMonitor = value; }
        }

        /// <summary>
        /// Reads both flags straight from the element, so a null argument throws
        /// NullReferenceException.
        /// </summary>
        public AlarmFullscreenWindowSettings(RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements.AlarmFullscreenWindowSettings alarmFullscreenWindowSettings)
        {
            HideAckButtons = alarmFullscreenWindowSettings.HideAckButtons;
            WakeUpMonitor = alarmFullscreenWindowSettings.WakeUpMonitor;
        }
    }
}
