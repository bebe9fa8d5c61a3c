// Stand-in for the alarm server's access-control types (RALROVO.Core.Access.Control), a host library that is not rebuilt.

namespace RALROVO.Core.Access.Control
{
    /// <summary>
    /// Whether a permission owner is a user or a group of the domain server.
    /// </summary>
    public enum PermissionOwnerType
    {
        /// <summary>
        /// A user.
        /// </summary>
        User,

        /// <summary>
        /// A group of users.
        /// </summary>
        Group
    }

    /// <summary>
    /// The user or group that permissions are given to, by name.
    /// </summary>
    public class PermissionOwner
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">user or group</param>
        /// <param name="name">the user's or group's name</param>
        public PermissionOwner(PermissionOwnerType type, string name)
        {
            Type = type;
            Name = name;
        }

        /// <summary>
        /// User or group.
        /// </summary>
        public PermissionOwnerType Type { get; private set; }

        /// <summary>
        /// The user's or group's name.
        /// </summary>
        public string Name { get; private set; }
    }
}
