/*
 * Holds a domain server's identity, users and groups, serializes them under a fixed XML namespace
 * and node names, and fetches them from a live server. DownloadData builds an identity from a uri,
 * a user and a plain-text password, opens an editor client through Connect, reads all groups and
 * users, and then closes the client through Disconnect. Connect shows any construction error in a
 * message box and returns null, so DownloadData returns null when connecting fails.
 */
using System;
using System.Collections.Generic;
using RALROVO.Core.Access.Server;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.JalmeDor.Domain.Client;
using RALROVO.JalmeDor.Domain.Shared.RemoteAccess;

namespace RALROVO.AlarmServer.DataModel.Core
{
    public class DomainServerConfiguration : IRalrovoSerializable
    {
        public const string XML_NAMESPACE = "http://dev.jalmedor.example/DomainServer/Configuration";
        public const string XML_NODE_domainServerConfiguration = "domainServerConfiguration";
        public const string XML_NODE_user = "user";
        public const string XML_NODE_users = "users";
        public const string XML_NODE_group = "group";
        public const string XML_NODE_groups = "groups";
        public const string XML_NODE_domainServerIdentity = "domainServerIdentity";

        private ServerIdentity m_ServerIdentity;

        public ServerIdentity ServerIdentity
        {
            get { return m_ServerIdentity; }
            set { m_ServerIdentity = value; }
        }

        /// <summary>
        /// Starts as an empty list so a new instance never reports null users; ReadFrom and
        /// DownloadData replace it.
        /// </summary>
        private IList<UserInfo> m_Users = new List<UserInfo>();

        public IList<UserInfo> Users
        {
            get { return m_Users; }
            set { m_Users = value; }
        }

        private IList<GroupInfo> m_Groups = new List<GroupInfo>();

        public IList<GroupInfo> Groups
        {
            get { return m_Groups; }
            set { m_Groups = value; }
        }

        /// <summary>
        /// TypeId returns this constant, so every instance reports the same serialization type id.
        /// </summary>
        public static readonly Guid SerializationTypeGuid = new Guid("759754F9-9D15-4034-BD45-639E1289EEBB");

        public DomainServerConfiguration()
        {
        }

        public string DefaultName
        {
            get { return XML_NODE_domainServerConfiguration; }
        }

        /// <summary>
        /// Reads the identity, users and groups in the same order and under the same names that
        /// WriteTo writes them, so the two methods must change together.
        /// </summary>
        public void ReadFrom(IReader reader)
        {
            ServerIdentity = reader.ReadObject<ServerIdentity>(XML_NAMESPACE, XML_NODE_domainServerIdentity);
            Users = reader.ReadListOfObjects<UserInfo>(XML_NAMESPACE, XML_NODE_users, XML_NODE_user);
            Groups = reader.ReadListOfObjects<GroupInfo>(XML_NAMESPACE, XML_NODE_groups, XML_NODE_group);
        }

        public Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteObject(XML_NAMESPACE, XML_NODE_domainServerIdentity, ServerIdentity);
            writer.WriteListOfObjects(XML_NAMESPACE, XML_NODE_users, Users);
            writer.WriteListOfObjects(XML_NAMESPACE, XML_NODE_groups, Groups);
        }

        private static DomainServerEditorClient Connect(ServerIdentity serverIdentity)
        {
            DomainServerEditorClient domainServerEditorClient = null;

            try
            {
                domainServerEditorClient = new DomainServerEditorClient(serverIdentity);
            }
            catch (Exception e)
            {
                // Only the exception message is shown. The client stays null, and the caller has
                // to check for that.
                RALROVO.Controls.Wpf.MessageBox.Show(e.Message);
            }

            return domainServerEditorClient;
        }

        private static void Disconnect(DomainServerEditorClient domainServerEditorClient)
        {
            // Dereferences its argument; DownloadData calls it only after a null check.
            domainServerEditorClient.Close();
        }

        public static DomainServerConfiguration DownloadData(string uri, string user, string password)
        {           
            // The password is wrapped as plain text, and this same identity is stored on the
            // result, where WriteTo serializes it.
            ServerIdentity serverIdentity = new ServerIdentity(uri, user, new PasswordEntry(PasswordEncoding.PlainText, password));
            DomainServerEditorClient domainServerEditorClient = Connect(serverIdentity);

            DomainServerConfiguration domainServerConfiguration = null;

            if (domainServerEditorClient != null)
            {
                domainServerConfiguration = new DomainServerConfiguration();
                domainServerConfiguration.ServerIdentity = serverIdentity;
                domainServerConfiguration.Groups = domainServerEditorClient.GetAllGroups(true);
                domainServerConfiguration.Users = domainServerEditorClient.GetAllUsers();

                // Runs only after both lists have been fetched, so the data is complete before the
                // connection closes.
                Disconnect(domainServerEditorClient);
            }

            return domainServerConfiguration;
        }

        public static void UploadData(DomainServerConfiguration domainServerConfiguration)
        {
        }
    }
}
