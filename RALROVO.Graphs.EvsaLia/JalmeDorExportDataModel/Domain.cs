/*
 * Models one domain node at the top of the exported data points tree. It holds the folder of its
 * stations' history files and the history database settings. Its children are stations.
 * ChartTemplateEditorDialog walks each domain's stations, and their nested groups, to list the
 * data points a template can add. Values travel as attributes, and stations as child items,
 * through the reading and writing helpers of the base class.
 */
namespace RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel
{
    using System;
    using System.Collections.Generic;
    using RALROVO.Core.Persistence.Serialization;

    /// <summary>
    /// A domain of the SCADA system: the folder of its stations' history files, the history
    /// database it logs to, and its stations.
    /// </summary>
    public class Domain : TreeItem
    {
        public const string XML_ATTRIBUTE_dirPath = "dirPath";
        public const string XML_ATTRIBUTE_ralrovoDbUri = "ralrovoDbUri";
        public const string XML_ATTRIBUTE_ralrovoDbUser = "ralrovoDbUser";
        public const string XML_ATTRIBUTE_ralrovoDbPassword = "ralrovoDbPassword";
        public const string XML_NODE_domain = "domain";

        /// <summary>
        /// The fixed type Guid that TypeId reports for every domain.
        /// </summary>
        public static readonly Guid SerializationTypeGuid = new Guid("C6A1F0B3-8D2E-4C7A-9B51-2E4F6D8A0C13");

        private string m_Name = "";
        private string m_DirPath = "";
        private string m_RalrovoDbUri = "";
        private string m_RalrovoDbUser = "";
        private string m_RalrovoDbPassword = "";
        /// <summary>
        /// Typed to Station. The editor dialog passes each station to its group walk, collecting
        /// data points in tree order.
        /// </summary>
        private IList<Station> m_Items = new List<Station>();

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public string DirPath
        {
            get { return m_DirPath; }
            set { m_DirPath = value; }
        }

        public string RalrovoDbUri
        {
            get { return m_RalrovoDbUri; }
            set { m_RalrovoDbUri = value; }
        }

        public string RalrovoDbUser
        {
            get { return m_RalrovoDbUser; }
            set { m_RalrovoDbUser = value; }
        }

        public string RalrovoDbPassword
        {
            get { return m_RalrovoDbPassword; }
            set { m_RalrovoDbPassword = value; }
        }

        public IList<Station> Items
        {
            get { return m_Items; }
            set { m_Items = value; }
        }

        public override string DefaultName
        {
            get { return XML_NODE_domain; }
        }

        public override Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }

        /// <summary>
        /// XML_NAMESPACE and XML_ATTRIBUTE_name come from the base class. Each missing attribute
        /// reads as "".
        /// </summary>
        public override void ReadFrom(IReader reader)
        {
            Name = reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_name, "");
            DirPath = reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_dirPath, "");
            RalrovoDbUri = reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_ralrovoDbUri, "");
            RalrovoDbUser = reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_ralrovoDbUser, "");
            RalrovoDbPassword = reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_ralrovoDbPassword, "");
            // Replaces the station list wholesale with what the base helper reads, so stations
            // added before reading are dropped.
            Items = ReadItems<Station>(reader);
        }

        public override void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_name, Name);
            writer.WriteValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_dirPath, DirPath);
            writer.WriteValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_ralrovoDbUri, RalrovoDbUri);
            writer.WriteValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_ralrovoDbUser, RalrovoDbUser);
            writer.WriteValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_ralrovoDbPassword, RalrovoDbPassword);
            // Stations are written after the attributes, the same order in which ReadFrom reads
            // them back.
            WriteItems<Station>(writer, Items);
        }
    }
}
