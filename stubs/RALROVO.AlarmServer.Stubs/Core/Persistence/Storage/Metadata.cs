// Stand-in for the servers' persistent data storage types (RALROVO.Core.Persistence.Storage), a host library that is not rebuilt.

using System;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.Core.Persistence.Storage
{
    /// <summary>
    /// What a server keeps beside a piece of data: the part its client gave.
    /// </summary>
    public class Metadata : IRalrovoSerializable
    {
        private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        private const string XML_NODE_clientPart = "clientPart";

        /// <summary>
        /// Empty metadata, filled by ReadFrom.
        /// </summary>
        private Metadata()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="clientPart">what the client states about the data</param>
        public Metadata(MetadataClientPart clientPart)
        {
            ClientPart = clientPart;
        }

        /// <summary>
        /// What the client states about the data.
        /// </summary>
        public MetadataClientPart ClientPart { get; private set; }

        public string DefaultName
        {
            get { return "metadata"; }
        }

        public Guid TypeId
        {
            get { return Guid.Empty; }
        }

        public void ReadFrom(IReader reader)
        {
            ClientPart = reader.ReadObject<MetadataClientPart>(XML_NAMESPACE, XML_NODE_clientPart);
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteObject(XML_NAMESPACE, XML_NODE_clientPart, ClientPart);
        }
    }
}
