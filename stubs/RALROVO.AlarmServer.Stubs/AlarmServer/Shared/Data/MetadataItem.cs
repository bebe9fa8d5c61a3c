// Stand-in for the alarm server's shared contracts (RALROVO.AlarmServer.Shared.Data), a host library that is not rebuilt.

using System;
using RALROVO.Core.Persistence.Serialization;

namespace RALROVO.AlarmServer.Shared.Data
{
    /// <summary>
    /// One key and value of an alarm point's metadata, such as "msg.blockAlarm.block" = "1".
    /// </summary>
    public class MetadataItem : IRalrovoSerializable
    {
        private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        private const string XML_ATTRIBUTE_key = "key";
        private const string XML_ATTRIBUTE_value = "value";

        /// <summary>
        /// Empty item.
        /// </summary>
        public MetadataItem()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="key">the key</param>
        /// <param name="value">the value</param>
        public MetadataItem(string key, string value)
        {
            Key = key;
            Value = value;
        }

        /// <summary>
        /// The key.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// The value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// A copy that changes independently of this one.
        /// </summary>
        public MetadataItem Clone()
        {
            return new MetadataItem(Key, Value);
        }

        public string DefaultName
        {
            get { return "metadataItem"; }
        }

        public Guid TypeId
        {
            get { return Guid.Empty; }
        }

        public void ReadFrom(IReader reader)
        {
            Key = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_key, string.Empty);
            Value = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_value, string.Empty);
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_key, Key);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_value, Value);
        }
    }
}
