using System;
using System.Collections.Generic;
using System.IO;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Core.Persistence.Xml;

namespace RALROVO.Dialogs.Wpf
{
    /// <summary>
    /// Keeps the connection profiles in an XML file, by default RALROVO\ConnectionProfiles.xml in the
    /// user's application data.
    /// </summary>
    public class FileConnectionProfilesService : ConnectionProfilesService
    {
        #region Constants

        public const string XML_NODE_connectionProfiles = "connectionProfiles";

        #endregion

        #region Ctor

        /// <summary>
        /// The profiles of the current user.
        /// </summary>
        public FileConnectionProfilesService()
            : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RALROVO", "ConnectionProfiles.xml"))
        {
        }

        /// <param name="fileName">the file that keeps the profiles</param>
        public FileConnectionProfilesService(string fileName)
        {
            FileName = fileName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The file that keeps the profiles.
        /// </summary>
        public string FileName { get; private set; }

        #endregion

        #region ConnectionProfilesService

        /// <summary>
        /// A file that does not exist yet holds no profiles.
        /// </summary>
        public override IList<ConnectionProfile> LoadConnectionProfiles()
        {
            if (!File.Exists(FileName))
            {
                return new List<ConnectionProfile>();
            }
            return new RalrovoXmlSerializer(FileName).ReadRoot<ConnectionProfiles>(ConnectionProfile.XML_NAMESPACE, XML_NODE_connectionProfiles).Profiles;
        }

        /// <summary>
        /// The file's folder is created when it is missing.
        /// </summary>
        public override void SaveConnectionProfiles(IEnumerable<ConnectionProfile> connectionProfiles)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FileName)));
            ConnectionProfiles document = new ConnectionProfiles();
            document.Profiles = new List<ConnectionProfile>(connectionProfiles);
            new RalrovoXmlSerializer(FileName).WriteRoot(ConnectionProfile.XML_NAMESPACE, XML_NODE_connectionProfiles, document);
        }

        #endregion

        #region ConnectionProfiles

        /// <summary>
        /// The root of the file: the list of profiles.
        /// </summary>
        private class ConnectionProfiles : IRalrovoSerializable
        {
            public const string XML_NODE_profiles = "profiles";

            public IList<ConnectionProfile> Profiles = new List<ConnectionProfile>();

            public string DefaultName
            {
                get { return XML_NODE_connectionProfiles; }
            }

            public Guid TypeId
            {
                get { return Guid.Empty; }
            }

            public void ReadFrom(IReader reader)
            {
                Profiles = reader.ReadListOfObjects<ConnectionProfile>(ConnectionProfile.XML_NAMESPACE, XML_NODE_profiles, ConnectionProfile.XML_NODE_connectionProfile, new List<ConnectionProfile>());
            }

            public void WriteTo(IWriter writer)
            {
                writer.WriteListOfObjects(ConnectionProfile.XML_NAMESPACE, XML_NODE_profiles, ConnectionProfile.XML_NODE_connectionProfile, Profiles);
            }
        }

        #endregion
    }
}
