/*
 * Pairs a connected flag with a status text; the parameterless constructor starts disconnected
 * with the Disconnected text from the AlarmPointsRecordUpdater resources, and the other takes both
 * values as given.
 */
namespace RALROVO.AlarmServer.DataModel.Data
{
    public class ConnectionState
    {
        #region Properties

        private bool m_IsConnected;

        public bool IsConnected
        {
            get { return m_IsConnected; }
            set { m_IsConnected = value; }
        }

        private string m_Message;

        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }
        #endregion Properties

        #region Constructors

        public ConnectionState()
        {
            IsConnected = false;
            Message = Resources.AlarmPointsRecordUpdater.Disconnected;

        }

        public ConnectionState(bool isConnected, string message)
        {
            IsConnected = isConnected;
            Message = message;
        }
        #endregion Constructors

        #region method overrides

        public override string ToString()
        {
            // Joins the flag and the message with a space; for example, new ConnectionState(true,
            // "ok") gives "True ok".
            return IsConnected + " " + Message;
        }
        #endregion method overrides
    }
}
