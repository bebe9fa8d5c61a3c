// Stand-in for the alarm server's shared contracts (RALROVO.AlarmServer.Shared.Data.Rights), a host library that is not rebuilt.

using System;
using System.Collections.Generic;
using System.Linq;
using RALROVO.Core.Access.Control;

namespace RALROVO.AlarmServer.Shared.Data.Rights
{
    /// <summary>
    /// What a user may do with an alarm point.
    /// </summary>
    public enum AlarmPointPermission
    {
        /// <summary>
        /// See the alarm point.
        /// </summary>
        Info,

        /// <summary>
        /// Work with the alarm point's state.
        /// </summary>
        Basic,

        /// <summary>
        /// Acknowledge its alarms.
        /// </summary>
        Ack,

        /// <summary>
        /// Set its state by hand.
        /// </summary>
        Manual,

        /// <summary>
        /// Clean up its records.
        /// </summary>
        Cleanup
    }

    /// <summary>
    /// A permission on alarm points, named after its AlarmPointPermission.
    /// </summary>
    public class AlarmPointPermissionItem : PermissionItem
    {
        private static readonly IList<PermissionItem> s_Prototypes =
            Enum.GetValues<AlarmPointPermission>().Select(permission => (PermissionItem)new AlarmPointPermissionItem(permission)).ToList().AsReadOnly();

        private AlarmPointPermissionItem(AlarmPointPermission permission)
            : base(permission.ToString(), false)
        {
        }

        /// <summary>
        /// One permission per AlarmPointPermission, none granted, to be copied with DeepClone.
        /// </summary>
        public static IList<PermissionItem> AllAvailablePermissionItemPrototypes
        {
            get { return s_Prototypes; }
        }
    }
}
