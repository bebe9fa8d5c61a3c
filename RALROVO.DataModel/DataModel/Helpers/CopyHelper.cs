using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Core.Persistence.Xml;

namespace RALROVO.DataModel.Helpers
{
    /// <summary>
    /// Turns copied objects into XML text, e.g. for the clipboard, and back. Each object is read
    /// back as its own type, found by its type id (see SerializationGuidAttribute).
    /// </summary>
    public static class CopyHelper
    {
        private const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        private const string XML_NODE_copyData = "copyData";

        /// <summary>
        /// XML text holding the objects.
        /// </summary>
        public static string ToXml(IEnumerable<IRalrovoSerializable> items)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new RalrovoXmlSerializer(stream, null).WriteRoot(XML_NAMESPACE, XML_NODE_copyData, new CopyData { Items = new List<IRalrovoSerializable>(items) });
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// The objects held by XML text made by ToXml.
        /// </summary>
        public static IEnumerable<IRalrovoSerializable> FromXml(string xml)
        {
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                return new RalrovoXmlSerializer(stream, null).ReadRoot<CopyData>(XML_NAMESPACE, XML_NODE_copyData).Items;
            }
        }

        /// <summary>
        /// Root of the copied XML: the list of objects.
        /// </summary>
        private class CopyData : IRalrovoSerializable
        {
            private const string XML_LIST_items = "items";
            private const string XML_NODE_item = "item";

            public IList<IRalrovoSerializable> Items { get; set; }

            public string DefaultName
            {
                get { return XML_NODE_copyData; }
            }

            public Guid TypeId
            {
                get { return Guid.Empty; }
            }

            public void ReadFrom(IReader reader)
            {
                Items = reader.ReadListOfObjects<IRalrovoSerializable>(XML_NAMESPACE, XML_LIST_items, XML_NODE_item, new IRalrovoSerializable[0]);
            }

            public void WriteTo(IWriter writer)
            {
                writer.WriteListOfObjects(XML_NAMESPACE, XML_LIST_items, XML_NODE_item, Items);
            }
        }
    }
}
