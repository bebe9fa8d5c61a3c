// Stand-in for the domain server's editor client (RALROVO.JalmeDor.Domain.Client), a host library that is not rebuilt.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RALROVO.Core.Access.Server;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Core.RemoteAccess;
using RALROVO.JalmeDor.Domain.Shared.RemoteAccess;

namespace RALROVO.JalmeDor.Domain.Client
{
    /// <summary>
    /// A client that reads the users and groups of a domain server. The stand-in reads them from the file
    /// domain.xml in the server's folder (StandInServers), whose root domainServer holds the lists users / user
    /// and groups / group as UserInfo and GroupInfo write them. The user is taken as given.
    /// </summary>
    public class DomainServerEditorClient
    {
        private const string DOMAIN_FILE = "domain.xml";
        private const string ROOT_domainServer = "domainServer";

        private readonly string m_DomainFile;

        /// <summary>
        /// Connects to the domain server.
        /// </summary>
        /// <param name="serverIdentity">the server's address and the user who signs in</param>
        /// <exception cref="FileNotFoundException">the server's folder holds no domain.xml</exception>
        public DomainServerEditorClient(ServerIdentity serverIdentity)
        {
            m_DomainFile = Path.Combine(StandInServers.GetServerFolder(new Uri(serverIdentity.Uri)), DOMAIN_FILE);
            if (!File.Exists(m_DomainFile))
            {
                throw new FileNotFoundException(string.Format("No domain server answers at {0}: {1} does not exist.", serverIdentity.Uri, m_DomainFile), m_DomainFile);
            }
        }

        /// <summary>
        /// Every group of the server.
        /// </summary>
        /// <param name="withMembers">whether each group lists its users; otherwise Members is null</param>
        public IList<GroupInfo> GetAllGroups(bool withMembers)
        {
            return Read().Groups.Select(group => withMembers ? group : new GroupInfo(group.Id, group.Name, group.Description, null)).ToList();
        }

        /// <summary>
        /// Every user of the server.
        /// </summary>
        public IList<UserInfo> GetAllUsers()
        {
            return Read().Users;
        }

        /// <summary>
        /// Ends the connection. The stand-in holds nothing open between calls.
        /// </summary>
        public void Close()
        {
        }

        private DomainServerData Read()
        {
            return StandInServers.Read<DomainServerData>(m_DomainFile, ROOT_domainServer);
        }

        /// <summary>
        /// The content of domain.xml.
        /// </summary>
        private class DomainServerData : IRalrovoSerializable
        {
            private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";

            public IList<UserInfo> Users { get; private set; }

            public IList<GroupInfo> Groups { get; private set; }

            public string DefaultName
            {
                get { return ROOT_domainServer; }
            }

            public Guid TypeId
            {
                get { return Guid.Empty; }
            }

            public void ReadFrom(IReader reader)
            {
                Users = reader.ReadListOfObjects<UserInfo>(XML_NAMESPACE, "users", "user", new UserInfo[0]);
                Groups = reader.ReadListOfObjects<GroupInfo>(XML_NAMESPACE, "groups", "group", new GroupInfo[0]);
            }

            public void WriteTo(IWriter writer)
            {
                writer.WriteListOfObjects(XML_NAMESPACE, "users", "user", Users);
                writer.WriteListOfObjects(XML_NAMESPACE, "groups", "group", Groups);
            }
        }
    }
}
