using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.Dialogs.Wpf
{
    /// <summary>
    /// A named set of server identities, one per kind of server, chosen in the ConnectionDialog.
    /// </summary>
    [SerializationGuid("8A1C4E27-5B6D-4F90-9E3A-2C7B1D0F6A58")]
    public class ConnectionProfile : IRalrovoSerializable, INotifyPropertyChanged
    {
        #region Constants

        public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        public const string XML_NODE_connectionProfile = "connectionProfile";
        public const string XML_NODE_serverIdentities = "serverIdentities";
        public const string XML_ATTRIBUTE_name = "name";

        #endregion

        #region Fields

        private string m_Name = string.Empty;
        private IList<ServerIdentity> m_ServerIdentities = new List<ServerIdentity>();

        #endregion

        #region Properties

        /// <summary>
        /// The name the user knows the profile by.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                }
            }
        }

        public IList<ServerIdentity> ServerIdentities
        {
            get { return m_ServerIdentities; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public Methods

        /// <summary>
        /// The identity of the given kind of server.
        /// </summary>
        /// <returns>the identity, or null when the profile has none of that kind</returns>
        public ServerIdentity GetServerIdentity(string serverKind)
        {
            return m_ServerIdentities.FirstOrDefault(si => si.ServerKind == serverKind);
        }

        /// <summary>
        /// Whether the profile connects to the given kind of server.
        /// </summary>
        public bool IsServerIdentityChecked(string serverKind)
        {
            ServerIdentity serverIdentity = GetServerIdentity(serverKind);
            return serverIdentity != null && serverIdentity.IsChecked;
        }

        /// <summary>
        /// The identity of the given kind, added empty when the profile has none yet.
        /// </summary>
        public ServerIdentity GetOrAddServerIdentity(string serverKind)
        {
            ServerIdentity serverIdentity = GetServerIdentity(serverKind);
            if (serverIdentity == null)
            {
                serverIdentity = new ServerIdentity { ServerKind = serverKind, Address = string.Empty, UserName = string.Empty, Password = string.Empty, IsChecked = true };
                m_ServerIdentities.Add(serverIdentity);
            }
            return serverIdentity;
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion

        #region IRalrovoSerializable

        public string DefaultName
        {
            get { return XML_NODE_connectionProfile; }
        }

        public Guid TypeId
        {
            get { return SerializationGuidAttribute.GetTypeGuid(GetType()); }
        }

        public void ReadFrom(IReader reader)
        {
            Name = reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_name, string.Empty);
            m_ServerIdentities = reader.ReadListOfObjects<ServerIdentity>(XML_NAMESPACE, XML_NODE_serverIdentities, ServerIdentity.XML_NODE_serverIdentity, new List<ServerIdentity>());
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_name, Name);
            writer.WriteListOfObjects(XML_NAMESPACE, XML_NODE_serverIdentities, ServerIdentity.XML_NODE_serverIdentity, m_ServerIdentities);
        }

        #endregion
    }
}
