// Part of the stand-ins for the alarm server and the domain server (hosts that are not rebuilt): where they keep state.

using System;
using System.Configuration;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Core.Persistence.Xml;

namespace RALROVO.Core.RemoteAccess
{
    /// <summary>
    /// The stand-in servers keep their state in files, one folder per server address, so that what one program
    /// writes to a server another program reads from it. The folders lie under the folder that the setting
    /// FolderSetting names: an appSettings key of the program's config file, else an environment variable.
    /// Without either, they lie under the user's local application data.
    /// </summary>
    public static class StandInServers
    {
        /// <summary>
        /// Name of the appSettings key, and of the environment variable, that holds the folder of the servers.
        /// </summary>
        public const string FolderSetting = "RALROVO_SERVERS_FOLDER";

        private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        private const string LOCK_FILE = ".lock";
        private static readonly TimeSpan LockTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// The folder of the server at an address: host, port and path under the folder of the servers, so
        /// "net.tcp://localhost:8000/AlarmServer" keeps its state in "localhost_8000_AlarmServer".
        /// </summary>
        public static string GetServerFolder(Uri address)
        {
            string root = ConfigurationManager.AppSettings[FolderSetting];
            if (string.IsNullOrEmpty(root))
            {
                root = Environment.GetEnvironmentVariable(FolderSetting);
            }
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RALROVO", "Servers");
            }
            string name = Regex.Replace(address.Authority + address.AbsolutePath, "[^A-Za-z0-9.-]+", "_").Trim('_');
            return Path.Combine(root, name);
        }

        /// <summary>
        /// Takes the server's lock, which every program using the folder honours, creating the folder if need be.
        /// </summary>
        /// <returns>the lock, released by Dispose</returns>
        /// <exception cref="IOException">the lock stays taken longer than the timeout</exception>
        internal static IDisposable Lock(string serverFolder)
        {
            Directory.CreateDirectory(serverFolder);
            string lockFile = Path.Combine(serverFolder, LOCK_FILE);
            DateTime deadline = DateTime.UtcNow + LockTimeout;
            while (true)
            {
                try
                {
                    return new FileStream(lockFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// Reads an object kept in a file of a server's folder.
        /// </summary>
        /// <returns>the object, or null when the file does not exist</returns>
        internal static T Read<T>(string file, string rootName) where T : class, IRalrovoSerializable
        {
            return File.Exists(file) ? new RalrovoXmlSerializer(file).ReadRoot<T>(XML_NAMESPACE, rootName) : null;
        }

        /// <summary>
        /// Keeps an object in a file of a server's folder, replacing what the file held.
        /// </summary>
        internal static void Write(string file, string rootName, IRalrovoSerializable obj)
        {
            new RalrovoXmlSerializer(file).WriteRoot(XML_NAMESPACE, rootName, obj);
        }
    }
}
