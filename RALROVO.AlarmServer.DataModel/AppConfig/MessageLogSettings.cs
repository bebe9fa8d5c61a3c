/*
 * Holds a settable copy of the message log path from its configuration element; a missing
 * attribute arrives as an empty string.
 */
namespace RALROVO.AlarmServer.DataModel.AppConfig
{
    public class MessageLogSettings
    {
        private string m_Path;

        public string Path
        {
            get { return m_Path; }
            set { m_Path = value; }
        }

        public MessageLogSettings(RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements.MessageLogSettings messageLogSettings)
        {
            Path = messageLogSettings.Path;
        }
    }
}
