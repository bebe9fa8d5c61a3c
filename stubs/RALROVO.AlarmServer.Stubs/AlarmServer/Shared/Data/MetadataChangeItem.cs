// Stand-in for the alarm server's shared contracts (RALROVO.AlarmServer.Shared.Data), a host library that is not rebuilt.

namespace RALROVO.AlarmServer.Shared.Data
{
    /// <summary>
    /// A change of one alarm point's metadata: an item set, or removed.
    /// </summary>
    public class MetadataChangeItem
    {
        /// <summary>
        /// The alarm point's id.
        /// </summary>
        public string AlarmPointId { get; set; }

        /// <summary>
        /// Whether the item is removed rather than set.
        /// </summary>
        public bool Remove { get; set; }

        /// <summary>
        /// The item.
        /// </summary>
        public MetadataItem Item { get; set; }
    }
}
