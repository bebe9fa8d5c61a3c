// Stand-in for the alarm server's access-control types (RALROVO.Core.Access.Control), a host library that is not rebuilt.

using System.Collections.ObjectModel;

namespace RALROVO.Core.Access.Control
{
    /// <summary>
    /// The permissions one owner has on a node.
    /// </summary>
    public class Permissions : Collection<PermissionItem>
    {
    }
}
