// Stand-in for the alarm server's message log (RALROVO.AlarmServer.Messaging), a host library that is not rebuilt.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace RALROVO.AlarmServer.Messaging
{
    /// <summary>
    /// Reads the alarm server's message log: a folder of text files, one per UTC day (yyyy-MM-dd.log), one
    /// message per line as timestamp ("o" format), alarm point ids and text, separated by tabs. The alarm server
    /// stand-in logs each record it applies in the messages folder of its own folder.
    /// </summary>
    public static class MessageLog
    {
        private const string FILE_PATTERN = "*.log";

        /// <summary>
        /// The folder of the log, which the program sets from its settings (MessageLogSettings.Path).
        /// </summary>
        public static string Folder { get; set; }

        /// <summary>
        /// The messages logged between two times (UTC, both included), oldest first.
        /// </summary>
        /// <returns>the messages; none when Folder is not set or does not exist</returns>
        public static IList<Message> ReadMessages(DateTime from, DateTime to)
        {
            List<Message> messages = new List<Message>();
            if (string.IsNullOrEmpty(Folder) || !Directory.Exists(Folder))
            {
                return messages;
            }
            string[] files = Directory.GetFiles(Folder, FILE_PATTERN);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(stream))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] fields = line.Split('\t');
                        DateTime timestamp;
                        if (fields.Length == 3 && DateTime.TryParse(fields[0], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out timestamp)
                            && timestamp >= from && timestamp <= to)
                        {
                            messages.Add(new Message(timestamp, fields[1], fields[2]));
                        }
                    }
                }
            }
            return messages;
        }

        /// <summary>
        /// Appends a message to the log in a folder.
        /// </summary>
        internal static void Write(string folder, Message message)
        {
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, message.Timestamp.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".log");
            File.AppendAllText(file, string.Format("{0}\t{1}\t{2}{3}", message.Timestamp.ToString("o", CultureInfo.InvariantCulture),
                OneField(message.AlarmPointIdsString), OneField(message.Text), Environment.NewLine));
        }

        private static string OneField(string text)
        {
            return Regex.Replace(text ?? string.Empty, "[\t\r\n]", " ");
        }
    }
}
