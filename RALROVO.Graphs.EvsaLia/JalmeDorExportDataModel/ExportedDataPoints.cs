/*
 * Serializes the root of an exported tree as a single list of domains. ReadFrom and WriteTo use
 * the same namespace, list and node names, so a written file can be read back.
 */
namespace RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel
{
    using System;
    using System.Collections.Generic;
    using RALROVO.Core.Persistence.Serialization;

    /// <summary>
    /// Root of an exported-data-points file: the domains of the SCADA system, with their stations,
    /// groups and data points.
    /// </summary>
    public class ExportedDataPoints : IRalrovoSerializable
    {
        public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        public const string XML_LIST_domains = "domains";
        public const string XML_NODE_domain = "domain";
        public const string XML_NODE_exportedDataPoints = "exportedDataPoints";

        public static readonly Guid SerializationTypeGuid = new Guid("5B0E54C2-3C55-4F0B-8E3C-7D8A2B9F6A11");

        /// <summary>
        /// Starts as an empty list rather than null, so domains can be added without first setting
        /// Items.
        /// </summary>
        private IList<Domain> m_Items = new List<Domain>();

        public IList<Domain> Items
        {
            get { return m_Items; }
            set { m_Items = value; }
        }

        public string DefaultName
        {
            get { return XML_NODE_exportedDataPoints; }
        }

        public Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }

        public void ReadFrom(IReader reader)
        {
            // Assigns a new list instead of adding to the existing one, so any domains held before
            // reading are dropped.
            Items = reader.ReadListOfObjects<Domain>(XML_NAMESPACE, XML_LIST_domains, XML_NODE_domain, new List<Domain>());
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteListOfObjects<Domain>(XML_NAMESPACE, XML_LIST_domains, XML_NODE_domain, Items);
        }
    }
}
