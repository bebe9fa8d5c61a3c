// Stand-in for the alarm server's shared contracts (RALROVO.AlarmServer.Shared.Data), a host library that is not rebuilt.

using System;
using RALROVO.Core.Access.Tree;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.AlarmServer.Shared.Data
{
    /// <summary>
    /// An item of an alarm tree: a folder, whose path step is its name, or an alarm point, whose path step is
    /// its id.
    /// </summary>
    public class AlarmPointTreeItem : PermissionTreeItem
    {
        private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        private const string XML_NODE_alarmPoint = "alarmPoint";

        /// <summary>
        /// Empty item, filled by ReadFrom.
        /// </summary>
        private AlarmPointTreeItem()
        {
        }

        /// <summary>
        /// A folder.
        /// </summary>
        /// <param name="folderName">the folder's name</param>
        public AlarmPointTreeItem(string folderName)
            : base(folderName)
        {
        }

        /// <summary>
        /// An alarm point.
        /// </summary>
        /// <param name="alarmPoint">the alarm point</param>
        public AlarmPointTreeItem(Definition.AlarmPoint alarmPoint)
            : base(alarmPoint.Id)
        {
            AlarmPoint = alarmPoint;
        }

        /// <summary>
        /// Whether the item is a folder rather than an alarm point.
        /// </summary>
        public bool IsFolder
        {
            get { return AlarmPoint == null; }
        }

        /// <summary>
        /// The alarm point, or null for a folder.
        /// </summary>
        public Definition.AlarmPoint AlarmPoint { get; private set; }

        public override string DefaultName
        {
            get { return "alarmPointTreeItem"; }
        }

        public override Guid TypeId
        {
            get { return Guid.Empty; }
        }

        public override void ReadFrom(IReader reader)
        {
            base.ReadFrom(reader);
            AlarmPoint = reader.ReadObject<Definition.AlarmPoint>(XML_NAMESPACE, XML_NODE_alarmPoint);
        }

        public override void WriteTo(IWriter writer)
        {
            base.WriteTo(writer);
            writer.WriteObject(XML_NAMESPACE, XML_NODE_alarmPoint, AlarmPoint);
        }
    }
}
