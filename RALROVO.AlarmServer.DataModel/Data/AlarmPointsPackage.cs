/*
 * Serializable bundle of alarm points, optionally tagged with a tree id and a path. It is written
 * as three attributes followed by a list of alarmPoint elements, and read back in the same order.
 * ToString gives either the tree id and path, or a shortened comma-separated list of point names.
 */
using System;
using System.Collections.Generic;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.AlarmServer.DataModel.Data
{
    public class AlarmPointsPackage : IRalrovoSerializable
    {
        public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        public static readonly Guid SerializationTypeGuid = new Guid("1D5B4D32-2BE9-4fd0-8B67-8DD00F180147");
        public const string XML_ATTRIBUTE_hasPathAndId = "hasPathAndId";
        public const string XML_ATTRIBUTE_path = "path";
        public const string XML_ATTRIBUTE_treeId = "treeId";
        public const string XML_LIST_alarmPoints = "alarmPoints";
        public const string XML_NODE_alarmPointsPackage = "alarmPointsPackage";
        

        #region Fields

        /// <summary>
        /// When true, ToString shows the tree id and path instead of listing the points.
        /// </summary>
        private bool m_HasPathAndId;
        private string m_Path;
        private string m_TreeId;
        private IList<AlarmPoint> m_AlarmPoints;

        #endregion

        #region Constructors

        /// <summary>
        /// Used when deserializing. All fields stay at their defaults until ReadFrom fills them.
        /// </summary>
        public AlarmPointsPackage() { }

        #endregion

        #region IRalrovoSerializable Member

        public string DefaultName
        {
            get { return XML_NODE_alarmPointsPackage; }
        }

        /// <summary>
        /// When an attribute is missing, hasPathAndId reads as false and path and treeId read as
        /// empty strings. Each list item is read as an AlarmPoint under the element name
        /// alarmPoint, which matches AlarmPoint.DefaultName. The list itself falls back to null.
        /// </summary>
        public void ReadFrom(IReader reader)
        {
            HasPathAndId = reader.ReadValueAsAttribute<bool>(XML_NAMESPACE, XML_ATTRIBUTE_hasPathAndId, false);
            Path = reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_path, string.Empty);
            TreeId = reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_treeId, string.Empty);
            AlarmPoints = reader.ReadListOfObjects<AlarmPoint>(XML_NAMESPACE, XML_LIST_alarmPoints, "alarmPoint", null);
        }

        public Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }

        /// <summary>
        /// The write order mirrors ReadFrom.
        /// </summary>
        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_hasPathAndId, HasPathAndId);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_path, Path);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_treeId, TreeId);
            writer.WriteListOfObjects<AlarmPoint>(XML_NAMESPACE, XML_LIST_alarmPoints, AlarmPoints);
        }

        #endregion

        #region Properties

        public bool HasPathAndId
        {
            get { return m_HasPathAndId; }
            private set { m_HasPathAndId = value; }
        }

        public string Path
        {
            get { return m_Path; }
            private set { m_Path = value; }
        }

        public string TreeId
        {
            get { return m_TreeId; }
            private set { m_TreeId = value; }
        }

        public IList<AlarmPoint> AlarmPoints
        {
            get { return m_AlarmPoints; }
            private set { m_AlarmPoints = value; }
        }

        #endregion Properties

        /// <summary>
        /// Stores the caller's list by reference; it is not copied.
        /// </summary>
        public AlarmPointsPackage(bool hasPathAndId, string path, string treeId, List<AlarmPoint> alarmPoints)
        {
            m_HasPathAndId = hasPathAndId;
            m_Path = path;
            m_TreeId = treeId;
            m_AlarmPoints = alarmPoints;
        }

        /// <summary>
        /// With a tree id T and path P, the result is "[T]P". Otherwise at most six names are
        /// joined. With eight points A to H the result is "A, B, C, D, E, F,...", and with exactly
        /// six points no ellipsis is added.
        /// </summary>
        public override string ToString()
        {
            if (m_HasPathAndId)
                return ("[" + this.TreeId + "]" + this.Path);

            string tmp = string.Empty;
            int i =0;

            foreach (AlarmPoint psItem in m_AlarmPoints)
            {
                if (i > 5)
                {
                    tmp += ",...";
                    break;
                }

                if(i>0)
                    tmp += ", ";

                tmp += psItem.ToString();

                i++;
            }

            return tmp;
        }
    }
}
