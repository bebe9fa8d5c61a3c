/*
 * Holds the settings an editor client keeps in an XML file: a domain server configuration and an
 * alarm server configuration. The static Save and Load methods create a RalrovoXmlSerializer for
 * the file and use this object as the root element under the editor's own namespace and node name.
 * ReadFrom and WriteTo implement IRalrovoSerializable by handling the two child objects by element
 * name. FileName is not stored in the file: Save assigns it, and ReadFrom and Load leave it unset.
 */
using System;
using System.IO;
using RALROVO.Core;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Core.Persistence.Xml;

namespace RALROVO.AlarmServer.DataModel.Core
{
    /// <summary>
    /// Contains the basic configuration of RALROVO.AlarmServer.Editor
    /// </summary>
    public class AlarmServerEditorConfiguration : IRalrovoSerializable
    {
        #region Private fields

        #region Domain Server

        private DomainServerConfiguration m_DomainServerConfiguration;

        /// <summary>
        /// Domain server that is used as an authentication point
        /// </summary>
        public DomainServerConfiguration DomainServerConfiguration
        {
            get { return m_DomainServerConfiguration; }
            set { m_DomainServerConfiguration = value; }
        }
        #endregion

        #region Alarm Server

        private AlarmServerConfiguration m_AlarmServerConfiguration;

        /// <summary>
        /// Alarm server that is used as historian for incomming alarms
        /// </summary>
        public AlarmServerConfiguration AlarmServerConfiguration
        {
            get { return m_AlarmServerConfiguration; }
            set { m_AlarmServerConfiguration = value; }
        }
        #endregion

        #region Generic properties

        private string m_FileName;

        /// <summary>
        /// File where configuration is saved.
        /// </summary>        
        public string FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }

        #endregion

        #region Xml Serializable

        public const string XML_NAMESPACE = "http://schemas.example/AlarmServer/Editor";

        public const string XML_NODE_alarmServerEditorConfiguration = "alarmServerEditorConfiguration";
        #endregion

        #endregion Properties

        #region Xml Serializable

        public string DefaultName
        {
            get { return XML_NODE_alarmServerEditorConfiguration; }
        }

        public void ReadFrom(IReader reader)
        {
            // Element names and namespace must match those in WriteTo, or files already written
            // will not load.
            DomainServerConfiguration = reader.ReadObject<DomainServerConfiguration>(XML_NAMESPACE, "domainServerConfiguration");
            AlarmServerConfiguration = reader.ReadObject<AlarmServerConfiguration>(XML_NAMESPACE, "alarmServerConfiguration");
        }

        public Guid TypeId
        {
            // Returns the static SerializationTypeGuid, shared by every instance of this class.
            get { return SerializationTypeGuid; }
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteObject(XML_NAMESPACE, "domainServerConfiguration", DomainServerConfiguration);
            writer.WriteObject(XML_NAMESPACE, "alarmServerConfiguration", AlarmServerConfiguration);
        }

        public static readonly Guid SerializationTypeGuid = new Guid("28BB2E96-34C2-4ba4-8619-208CC4E9B8BE");

        /// <summary>
        /// Assigns FileName to the passed object before writing, so the object keeps the path it
        /// was saved under.
        /// </summary>
        public static void Save(string filename, AlarmServerEditorConfiguration alarmServerEditorConfiguration)
        {
            RalrovoXmlSerializer serializer = new RalrovoXmlSerializer(filename);
            alarmServerEditorConfiguration.FileName = filename;
            serializer.WriteRoot(XML_NAMESPACE, XML_NODE_alarmServerEditorConfiguration, alarmServerEditorConfiguration);
        }

        /// <summary>
        /// FileName on the returned object stays unset, because ReadFrom only reads the two child
        /// configurations.
        /// </summary>
        public static AlarmServerEditorConfiguration Load(string filename)
        {
            RalrovoXmlSerializer serializer = new RalrovoXmlSerializer(filename);
            return serializer.ReadRoot<AlarmServerEditorConfiguration>(XML_NAMESPACE, XML_NODE_alarmServerEditorConfiguration);
        }
        #endregion
    }
}
