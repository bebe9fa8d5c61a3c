// Stand-in for the alarm server's shared contracts (RALROVO.AlarmServer.Shared.Data), a host library that is not rebuilt.

using System;

namespace RALROVO.AlarmServer.Shared.Data
{
    /// <summary>
    /// The state of an alarm point, as flags: Active while the alarm condition holds, Acknowledged once an
    /// operator has seen it, Memory while it waits for a reset. None (no flag) is kept by the server as Ok.
    /// </summary>
    [Flags]
    public enum State
    {
        /// <summary>
        /// No flag.
        /// </summary>
        None = 0,

        /// <summary>
        /// Not known yet; a state of its own, never combined.
        /// </summary>
        Unknown = 1,

        /// <summary>
        /// No alarm.
        /// </summary>
        Ok = 2,

        /// <summary>
        /// The alarm condition holds.
        /// </summary>
        Active = 4,

        /// <summary>
        /// An operator has acknowledged the alarm.
        /// </summary>
        Acknowledged = 8,

        /// <summary>
        /// The alarm waits for a reset.
        /// </summary>
        Memory = 16,

        /// <summary>
        /// The equipment reports a false level-1 signal.
        /// </summary>
        Equipment_False_L1 = 32
    }

    /// <summary>
    /// What a record asks the server to do with an alarm point, as flags.
    /// </summary>
    [Flags]
    public enum AlarmCommand
    {
        /// <summary>
        /// No command: the record reports a state.
        /// </summary>
        None = 0,

        /// <summary>
        /// No command yet, on a point the client created.
        /// </summary>
        NoOperation = 1,

        /// <summary>
        /// Acknowledge the alarm.
        /// </summary>
        Acknowledge = 2,

        /// <summary>
        /// Reset the alarm's memory.
        /// </summary>
        Reset = 4,

        /// <summary>
        /// Open the alarm.
        /// </summary>
        Open = 8
    }

    /// <summary>
    /// Marks on a record, as flags.
    /// </summary>
    [Flags]
    public enum RecordFlags
    {
        /// <summary>
        /// No mark.
        /// </summary>
        None = 0,

        /// <summary>
        /// The alarm point is disabled: it raises no notice.
        /// </summary>
        Disabled = 1,

        /// <summary>
        /// Not known.
        /// </summary>
        Unkown = 2,

        /// <summary>
        /// The main record of the point.
        /// </summary>
        Main = 4
    }

    /// <summary>
    /// Where a record comes from.
    /// </summary>
    public enum RecordKind
    {
        /// <summary>
        /// An operator's command on an active alarm.
        /// </summary>
        Active,

        /// <summary>
        /// A state that no operator has acknowledged.
        /// </summary>
        Unacknowledged,

        /// <summary>
        /// A state reported by a device.
        /// </summary>
        From_device
    }
}
