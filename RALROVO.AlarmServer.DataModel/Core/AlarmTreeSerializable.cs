/*
 * Fixes PermissionItemTree to AlarmPointTreeItem and gives the closed type its own
 * SerializationGuid attribute. Both constructors only forward to the base, either empty or with an
 * id, a name and the definesRights flag.
 */
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.Core.Access.Tree;
using RALROVO.Core.Access.Control;
using RALROVO.Core.Collections.Tree;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.AlarmServer.DataModel.Core
{
    [SerializationGuid("241453D6-3E36-4993-A093-8CE1AD99C9BD")]
    public class AlarmTreeSerializable : PermissionItemTree<AlarmPointTreeItem>
    {
        #region constructors

        public AlarmTreeSerializable()            
            : base()
        {
        }

        public AlarmTreeSerializable(string id, string name, bool definesRights)
            : base(id, name, definesRights)
        {
        }
        #endregion constructors
    }
}
