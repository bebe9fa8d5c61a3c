using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Core.Persistence.Xml;

namespace RALROVO.AlarmServer.DataModel
{
    /// <summary>
    /// The connection profiles a user keeps, each under its own name, and the one chosen last. The
    /// download and upload dialogs keep them in a stream or a file.
    /// </summary>
    public class ConnectionProfilesManager : IRalrovoSerializable
    {
        #region Constants

        public const string XML_NODE_connectionProfiles = "connectionProfiles";
        public const string XML_NODE_profiles = "profiles";
        public const string XML_ATTRIBUTE_selectedIndex = "selectedIndex";

        #endregion

        private readonly ObservableCollection<ConnectionProfile> m_ConnectionProfiles = new ObservableCollection<ConnectionProfile>();
        private ConnectionProfile m_SelectedConnectionProfile;

        /// <summary>
        /// The profiles, in the order they were added.
        /// </summary>
        public ObservableCollection<ConnectionProfile> ConnectionProfiles
        {
            get { return m_ConnectionProfiles; }
        }

        /// <summary>
        /// Whether a profile already has the name.
        /// </summary>
        public bool CheckIfNameExist(string name)
        {
            return m_ConnectionProfiles.Any(connectionProfile => connectionProfile.Name == name);
        }

        /// <summary>
        /// Adds a profile after the others.
        /// </summary>
        public void AddConnectionProfile(ConnectionProfile connectionProfile)
        {
            m_ConnectionProfiles.Add(connectionProfile);
        }

        /// <summary>
        /// Removes a profile; null or a profile not listed changes nothing.
        /// </summary>
        public void RemoveConnectionProfile(ConnectionProfile connectionProfile)
        {
            m_ConnectionProfiles.Remove(connectionProfile);
        }

        /// <summary>
        /// The profile chosen last.
        /// </summary>
        /// <param name="onlyIfListed">true to get null when that profile has been removed since</param>
        public ConnectionProfile GetSelectedConnectionProfile(bool onlyIfListed)
        {
            if (onlyIfListed && !m_ConnectionProfiles.Contains(m_SelectedConnectionProfile))
            {
                return null;
            }
            return m_SelectedConnectionProfile;
        }

        /// <summary>
        /// Notes the profile chosen last.
        /// </summary>
        public void SetSelectedConnectionProfile(ConnectionProfile connectionProfile)
        {
            m_SelectedConnectionProfile = connectionProfile;
        }

        /// <summary>
        /// Loads the profiles written by Save, with the profile chosen last.
        /// </summary>
        /// <param name="append">true to keep the current profiles; a loaded profile replaces the one of its name</param>
        public void Load(Stream stream, bool append)
        {
            Load(new RalrovoXmlSerializer(stream, null), append, true);
        }

        /// <summary>
        /// Replaces the profiles with those of a file; the choice stays as it is.
        /// </summary>
        public void Load(string fileName)
        {
            Load(fileName, false, false);
        }

        /// <summary>
        /// Loads the profiles of a file written as Save writes them.
        /// </summary>
        /// <param name="append">true to keep the current profiles; a loaded profile replaces the one of its name</param>
        /// <param name="takeSelection">true to choose the profile chosen last in the file</param>
        public void Load(string fileName, bool append, bool takeSelection)
        {
            Load(new RalrovoXmlSerializer(fileName), append, takeSelection);
        }

        /// <summary>
        /// Writes the profiles and the profile chosen last.
        /// </summary>
        public void Save(Stream stream)
        {
            new RalrovoXmlSerializer(stream, null).WriteRoot(ConnectionProfile.XML_NAMESPACE, XML_NODE_connectionProfiles, this);
        }

        private void Load(RalrovoXmlSerializer serializer, bool append, bool takeSelection)
        {
            ConnectionProfilesManager loaded = serializer.ReadRoot<ConnectionProfilesManager>(ConnectionProfile.XML_NAMESPACE, XML_NODE_connectionProfiles);
            if (!append)
            {
                m_ConnectionProfiles.Clear();
            }
            foreach (ConnectionProfile connectionProfile in loaded.ConnectionProfiles)
            {
                RemoveConnectionProfile(m_ConnectionProfiles.FirstOrDefault(existing => existing.Name == connectionProfile.Name));
                AddConnectionProfile(connectionProfile);
            }
            if (takeSelection)
            {
                m_SelectedConnectionProfile = loaded.m_SelectedConnectionProfile;
            }
        }

        #region IRalrovoSerializable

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
            foreach (ConnectionProfile connectionProfile in reader.ReadListOfObjects<ConnectionProfile>(ConnectionProfile.XML_NAMESPACE, XML_NODE_profiles, ConnectionProfile.XML_NODE_connectionProfile, new List<ConnectionProfile>()))
            {
                m_ConnectionProfiles.Add(connectionProfile);
            }
            int selectedIndex = reader.ReadValueAsAttribute<int>(ConnectionProfile.XML_NAMESPACE, XML_ATTRIBUTE_selectedIndex, -1);
            m_SelectedConnectionProfile = (selectedIndex >= 0 && selectedIndex < m_ConnectionProfiles.Count) ? m_ConnectionProfiles[selectedIndex] : null;
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(ConnectionProfile.XML_NAMESPACE, XML_ATTRIBUTE_selectedIndex, m_ConnectionProfiles.IndexOf(m_SelectedConnectionProfile));
            writer.WriteListOfObjects(ConnectionProfile.XML_NAMESPACE, XML_NODE_profiles, ConnectionProfile.XML_NODE_connectionProfile, m_ConnectionProfiles);
        }

        #endregion
    }
}
