// Stand-in for the domain server's shared contracts (RALROVO.JalmeDor.Domain.Shared.RemoteAccess), a host library that is not rebuilt.

using System;
using System.Collections.Generic;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.JalmeDor.Domain.Shared.RemoteAccess
{
    /// <summary>
    /// A group of users of the domain server.
    /// </summary>
    public class GroupInfo : IRalrovoSerializable
    {
        private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        private const string XML_LIST_members = "members";
        private const string XML_NODE_user = "user";

        /// <summary>
        /// Empty group, filled by ReadFrom.
        /// </summary>
        private GroupInfo()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">the group's id</param>
        /// <param name="name">the group's name</param>
        /// <param name="description">what the group is</param>
        /// <param name="members">its users, or null when they are not given</param>
        public GroupInfo(Guid id, string name, string description, List<UserInfo> members)
        {
            Id = id;
            Name = name;
            Description = description;
            Members = members;
        }

        /// <summary>
        /// The group's id.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// The group's name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// What the group is.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// The group's users, or null when they are not given.
        /// </summary>
        public List<UserInfo> Members { get; private set; }

        public string DefaultName
        {
            get { return "group"; }
        }

        public Guid TypeId
        {
            get { return Guid.Empty; }
        }

        public void ReadFrom(IReader reader)
        {
            Id = reader.ReadValueAsAttribute(XML_NAMESPACE, "id", Guid.Empty);
            Name = reader.ReadValueAsAttribute(XML_NAMESPACE, "name", string.Empty);
            Description = reader.ReadValueAsAttribute(XML_NAMESPACE, "description", string.Empty);
            IList<UserInfo> members = reader.ReadListOfObjects<UserInfo>(XML_NAMESPACE, XML_LIST_members, XML_NODE_user);
            Members = (members == null) ? null : new List<UserInfo>(members);
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, "id", Id);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "name", Name);
            writer.WriteValueAsAttribute(XML_NAMESPACE, "description", Description);
            writer.WriteListOfObjects(XML_NAMESPACE, XML_LIST_members, XML_NODE_user, Members);
        }
    }
}
