namespace RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel
{
    using System;

    /// <summary>
    /// A station of a domain, which holds groups and data points like a group does. The folder of
    /// its history files is named after it.
    /// </summary>
    public class Station : Group
    {
        public const string XML_NODE_station = "station";

        public static readonly new Guid SerializationTypeGuid = new Guid("4F9C2E71-A5B8-4D36-8E0F-B1C3D5A7E962");

        public override string DefaultName
        {
            get { return XML_NODE_station; }
        }

        public override Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }
    }
}
