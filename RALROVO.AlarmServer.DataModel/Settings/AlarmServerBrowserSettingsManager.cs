/*
 * Loads and saves the per-connection browser settings as one XML document in the user's isolated
 * storage for this assembly. It forwards add and lookup calls to the
 * AlarmServerBrowserSettingsForConnections it holds. Until a load succeeds, the manager works with
 * the empty collection created in its constructor.
 */
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Core.Persistence.Xml;
using System.IO.IsolatedStorage;
using System.IO;

namespace RALROVO.AlarmServer.DataModel.Settings
{
    public class AlarmServerBrowserSettingsManager
    {
        public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        public const string XML_NODE_alarmServerBrowser = "alarmServerBrowser";

        private const string SETTINGS_FILENAME = "settings.xml";

        private AlarmServerBrowserSettingsForConnections  m_alarmServerBrowserSettingsForConnections;

        public AlarmServerBrowserSettingsManager()
        {
            m_alarmServerBrowserSettingsForConnections = new AlarmServerBrowserSettingsForConnections();
        }
        
        /// <summary>
        /// Returns false on any failure, such as a missing file under FileMode.Open or unreadable
        /// XML. The held collection is replaced only after ReadRoot returns, so a failed load keeps
        /// the previous contents.
        /// </summary>
        public bool LoadSettings()
        {
            try
            {
                using (IsolatedStorageFile isolatedStore = IsolatedStorageFile.GetUserStoreForAssembly())
                {
                    using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(SETTINGS_FILENAME, FileMode.Open, FileAccess.Read, isolatedStore))
                    {
                        RalrovoXmlSerializer serializer = new RalrovoXmlSerializer(isoStream, null);
                        m_alarmServerBrowserSettingsForConnections = serializer.ReadRoot<AlarmServerBrowserSettingsForConnections>(XML_NAMESPACE, XML_NODE_alarmServerBrowser);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// FileMode.Create truncates any existing file. Unlike LoadSettings, this method lets
        /// storage and serialization exceptions reach the caller.
        /// </summary>
        public void SaveSettings()
        {
            using (IsolatedStorageFile isolatedStore = IsolatedStorageFile.GetUserStoreForAssembly())
            {
                using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(SETTINGS_FILENAME, FileMode.Create, FileAccess.Write, isolatedStore))
                {
                    RalrovoXmlSerializer serializer = new RalrovoXmlSerializer(isoStream, null);
                    // The root element name and namespace must equal those passed to ReadRoot in
                    // LoadSettings for the file to read back.
                    serializer.WriteRoot(XML_NAMESPACE, XML_NODE_alarmServerBrowser, m_alarmServerBrowserSettingsForConnections);
                }
            }

        }

        public void AddOrReplaceSettings(AlarmServerBrowserSettings alarmServerBrowserSettings)
        {
            m_alarmServerBrowserSettingsForConnections.AddOrReplaceSettings(alarmServerBrowserSettings);
        }

        public AlarmServerBrowserSettings GetSettingsForUri(string uri)
        {
            return m_alarmServerBrowserSettingsForConnections.GetSettingsForUri(uri);
        }
    }
}
