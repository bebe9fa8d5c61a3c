// Stand-in for the alarm server's access-control types (RALROVO.Core.Access.Control), a host library that is not rebuilt.

using System;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.Core.Access.Control
{
    /// <summary>
    /// The permissions given to one owner.
    /// </summary>
    public class PermissionAssignment : IRalrovoSerializable
    {
        private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        private const string XML_ATTRIBUTE_ownerType = "ownerType";
        private const string XML_ATTRIBUTE_ownerName = "ownerName";
        private const string XML_LIST_permissions = "permissions";
        private const string XML_NODE_permission = "permission";

        /// <summary>
        /// Empty assignment, filled by ReadFrom.
        /// </summary>
        private PermissionAssignment()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="permissionOwner">the user or group</param>
        /// <param name="permissions">what it may do</param>
        public PermissionAssignment(PermissionOwner permissionOwner, Permissions permissions)
        {
            PermissionOwner = permissionOwner;
            Permissions = permissions;
        }

        /// <summary>
        /// The user or group.
        /// </summary>
        public PermissionOwner PermissionOwner { get; private set; }

        /// <summary>
        /// What the owner may do.
        /// </summary>
        public Permissions Permissions { get; private set; }

        public string DefaultName
        {
            get { return "permissionAssignment"; }
        }

        public Guid TypeId
        {
            get { return Guid.Empty; }
        }

        public void ReadFrom(IReader reader)
        {
            PermissionOwner = new PermissionOwner(reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_ownerType, PermissionOwnerType.User),
                reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_ownerName, string.Empty));
            Permissions = new Permissions();
            foreach (PermissionItem permission in reader.ReadListOfObjects<PermissionItem>(XML_NAMESPACE, XML_LIST_permissions, XML_NODE_permission, new PermissionItem[0]))
            {
                Permissions.Add(permission);
            }
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_ownerType, PermissionOwner.Type);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_ownerName, PermissionOwner.Name);
            writer.WriteListOfObjects(XML_NAMESPACE, XML_LIST_permissions, XML_NODE_permission, Permissions);
        }
    }
}
