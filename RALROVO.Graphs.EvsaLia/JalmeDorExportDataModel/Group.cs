namespace RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel
{
    using System;
    using System.Collections.Generic;
    using RALROVO.Core.Persistence.Serialization;

    /// <summary>
    /// A named group of a station: holds data points and further groups.
    /// </summary>
    public class Group : TreeItem
    {
        public const string XML_NODE_group = "group";

        public static readonly Guid SerializationTypeGuid = new Guid("E2B7D4A9-1F63-4A8C-B0D5-93C1A7E4F258");

        private string m_Name = "";
        private IList<TreeItem> m_Items = new List<TreeItem>();

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Groups and data points, read back as their own type by their type id.
        /// </summary>
        public IList<TreeItem> Items
        {
            get { return m_Items; }
            set { m_Items = value; }
        }

        public override string DefaultName
        {
            get { return XML_NODE_group; }
        }

        public override Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }

        public override void ReadFrom(IReader reader)
        {
            Name = reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_name, "");
            Items = ReadItems<TreeItem>(reader);
        }

        public override void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_name, Name);
            WriteItems<TreeItem>(writer, Items);
        }
    }
}
