// Stand-in for the alarm server's message log (RALROVO.AlarmServer.Messaging), a host library that is not rebuilt.

using System;

namespace RALROVO.AlarmServer.Messaging
{
    /// <summary>
    /// One message of the alarm server's log.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="timestamp">when it was logged (UTC)</param>
        /// <param name="alarmPointIdsString">the ids of the alarm points it is about, comma separated</param>
        /// <param name="text">the message</param>
        public Message(DateTime timestamp, string alarmPointIdsString, string text)
        {
            Timestamp = timestamp;
            AlarmPointIdsString = alarmPointIdsString;
            Text = text;
        }

        /// <summary>
        /// When it was logged (UTC).
        /// </summary>
        public DateTime Timestamp { get; private set; }

        /// <summary>
        /// The ids of the alarm points it is about, comma separated.
        /// </summary>
        public string AlarmPointIdsString { get; private set; }

        /// <summary>
        /// The message.
        /// </summary>
        public string Text { get; private set; }
    }
}
