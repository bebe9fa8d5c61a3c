/*
 * Holds one data point's identifiers, name, type and a table that maps digital value strings to
 * integer analog values, and moves them to and from a serialized tree through IReader and IWriter.
 * The constructor sets every field from the DEFAULTVALUE constants. ReadFrom then overwrites them
 * from attributes in one XML namespace, and WriteTo emits the same attributes plus the table.
 * Reading fills the table only for the two digital types, but writing always emits it, so a table
 * kept on another type is lost when read back.
 */
namespace RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using RALROVO.Core.Persistence.Serialization;

    public class DataPoint : TreeItem
    {

        /// <summary>
        /// Every attribute and the table list are read and written under this one namespace, so
        /// both directions must use the same value.
        /// </summary>
        public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";

        public const string XML_ATTRIBUTE_id = "id";
        public const string XML_ATTRIBUTE_rcAddr = "rcAddr";
        public const string XML_ATTRIBUTE_name = "name";
        public const string XML_ATTRIBUTE_type = "type";
        public const string XML_ATTRIBUTE_softPlcRtId = "softPlcRtId";
        public const string XML_ATTRIBUTE_softPlcVariableGuid = "softPlcVariableGuid";

        /// <summary>
        /// Name of the list that holds the table; its items use the element name digitalAnalogValue
        /// in both ReadFrom and WriteTo.
        /// </summary>
        public const string XML_LIST_digitalAnalogTable = "digitalAnalogTable";

        public const string XML_NODE_dataPoint = "dataPoint";

        /// <summary>
        /// TypeId returns this fixed value for every instance.
        /// </summary>
        public static readonly Guid SerializationTypeGuid = new Guid("9D53129A-EA21-4D10-9A13-496545A119E8");

        #region Default values

        public const string DEFAULTVALUE_id = "";
        public const string DEFAULTVALUE_rcAddr = "";
        public const string DEFAULTVALUE_softPlcRtId = "";
        public const string DEFAULTVALUE_softPlcVariableGuid = "";
        public const string DEFAULTVALUE_name = "";
        public const DataPointType DEFAULTVALUE_type = DataPointType.Unknown;

        #endregion

        #region Attributes

        private string m_Id;
        private string m_RcAddr;
        private string m_softPlcRtId;
        private string m_softPlcVariableGuid;
        private string m_Name;
        private DataPointType m_Type;
        /// <summary>
        /// Keyed by digital value, so each digital value maps to exactly one analog value.
        /// </summary>
        private Dictionary<string, int> m_DigitalAnalogDictionary;

        #endregion

        #region Properties

        public string Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        public string RcAddr
        {
            get { return m_RcAddr; }
            set { m_RcAddr = value; }
        }

        public string SoftPlcRtId
        {
            get { return m_softPlcRtId; }
            set { m_softPlcRtId = value; }
        }

        public string SoftPlcVariableGuid
        {
            get { return m_softPlcVariableGuid; }
            set { m_softPlcVariableGuid = value; }
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public DataPointType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>
        /// Only InitializeDefaultValues assigns this property, so it holds a dictionary from
        /// construction on; callers change its contents, not the instance.
        /// </summary>
        public Dictionary<string, int> DigitalAnalogDictionary
        {
            get { return m_DigitalAnalogDictionary; }
            private set { m_DigitalAnalogDictionary = value; }
        }

        #endregion    

        #region CTor

        public DataPoint()
        {
            InitializeDefaultValues();
        }

        private void InitializeDefaultValues()
        {
            Id = DEFAULTVALUE_id;
            RcAddr = DEFAULTVALUE_rcAddr;
            SoftPlcRtId = DEFAULTVALUE_softPlcRtId;
            SoftPlcVariableGuid = DEFAULTVALUE_softPlcVariableGuid;
            Name = DEFAULTVALUE_name;
            Type = DEFAULTVALUE_type;
            DigitalAnalogDictionary = new Dictionary<string, int>();
        }

        #endregion

        #region Implementation: TreeItem

        public override string DefaultName
        {
            get { return XML_NODE_dataPoint; }
        }

        /// <summary>
        /// An attribute missing from the input takes its DEFAULTVALUE constant, so a bare element
        /// gives the same fields as a new instance, apart from the table.
        /// </summary>
        public override void ReadFrom(IReader reader)
        {
            Id = reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_id, DEFAULTVALUE_id);
            RcAddr = reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_rcAddr, DEFAULTVALUE_rcAddr);
            SoftPlcRtId = reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_softPlcRtId, DEFAULTVALUE_softPlcRtId);
            SoftPlcVariableGuid = reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_softPlcVariableGuid, DEFAULTVALUE_softPlcVariableGuid);
            Name = reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_name, DEFAULTVALUE_name);
            Type = reader.ReadValueAsAttribute<DataPointType>(XML_NAMESPACE, XML_ATTRIBUTE_type, DEFAULTVALUE_type);

            // Type is read before this check, so only a DigitalIn or DigitalOut point reads its
            // table; for any other type a table in the input is ignored.
            if (Type == DataPointType.DigitalIn || Type == DataPointType.DigitalOut)
            {
                IList<DigitalAnalogValue> digList = 
                    reader.ReadListOfObjects<DigitalAnalogValue>(
                        XML_NAMESPACE, 
                        XML_LIST_digitalAnalogTable,
                        "digitalAnalogValue",
                        null);

                // Entries are only added, never replaced: items (on,1), (on,2), (off,0) give on to
                // 1 and off to 0, and a key already in the dictionary keeps its earlier value.
                foreach(DigitalAnalogValue dv in digList)
                {
                    if (DigitalAnalogDictionary.ContainsKey(dv.DigitalValue) == false)
                        DigitalAnalogDictionary.Add(dv.DigitalValue, dv.AnalogValue);
                }

            }
        }

        public override Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }

        /// <summary>
        /// Writes the attributes with the same names and namespace that ReadFrom reads.
        /// </summary>
        public override void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_id, Id);
            writer.WriteValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_rcAddr, RcAddr);
            writer.WriteValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_softPlcRtId, SoftPlcRtId);
            writer.WriteValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_softPlcVariableGuid, SoftPlcVariableGuid);
            writer.WriteValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_name, Name);
            writer.WriteValueAsAttribute<DataPointType>(XML_NAMESPACE, XML_ATTRIBUTE_type, Type);

            // Turns the dictionary back into DigitalAnalogValue items, the same item type ReadFrom
            // parses, in the dictionary's enumeration order.
            List<DigitalAnalogValue> digList = new List<DigitalAnalogValue>();
            foreach (var kvp in DigitalAnalogDictionary)
            {
                digList.Add(new DigitalAnalogValue(kvp.Key, kvp.Value));
            }

            // Called for every Type, including the types whose table ReadFrom never reads.
            writer.WriteListOfObjects<DigitalAnalogValue>(
                    XML_NAMESPACE, 
                    XML_LIST_digitalAnalogTable,
                    "digitalAnalogValue",
                    digList);

        }

        /// <summary>
        /// Reports the point as a leaf, with no child items.
        /// </summary>
        public override bool IsLeaf
        {
            get { return true; }
        }
        #endregion


    }
}
