/*
 * Pairs a digital state text with the whole number it is drawn at on a chart, as one row of a
 * digital point's table. Each row serializes as two attributes of a digitalAnalogValue element,
 * and its TypeId comes from a fixed Guid field.
 */
namespace RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel
{
    using System;
    using RALROVO.Core.Persistence.Serialization;

    /// <summary>
    /// One row of a digital point's table: the number a state text is drawn at.
    /// </summary>
    public class DigitalAnalogValue : IRalrovoSerializable
    {
        public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        public const string XML_ATTRIBUTE_digitalValue = "digitalValue";
        public const string XML_ATTRIBUTE_analogValue = "analogValue";
        public const string XML_NODE_digitalAnalogValue = "digitalAnalogValue";

        /// <summary>
        /// TypeId returns this field, not a value read from a SerializationGuid attribute.
        /// </summary>
        public static readonly Guid SerializationTypeGuid = new Guid("7A3D9E15-C2F4-4B68-A1E7-58D0B2C4F693");

        private string m_DigitalValue = "";
        private int m_AnalogValue;

        /// <summary>
        /// Leaves DigitalValue empty and AnalogValue 0, the same values ReadFrom falls back to.
        /// </summary>
        public DigitalAnalogValue()
        {
        }

        public DigitalAnalogValue(string digitalValue, int analogValue)
        {
            DigitalValue = digitalValue;
            AnalogValue = analogValue;
        }

        public string DigitalValue
        {
            get { return m_DigitalValue; }
            set { m_DigitalValue = value; }
        }

        public int AnalogValue
        {
            get { return m_AnalogValue; }
            set { m_AnalogValue = value; }
        }

        public string DefaultName
        {
            get { return XML_NODE_digitalAnalogValue; }
        }

        public Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }

        public void ReadFrom(IReader reader)
        {
            // Missing attributes read as "" and 0, so an absent attribute cannot be told apart
            // from a written empty text or a zero.
            DigitalValue = reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_digitalValue, "");
            AnalogValue = reader.ReadValueAsAttribute<int>(XML_NAMESPACE, XML_ATTRIBUTE_analogValue, 0);
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_digitalValue, DigitalValue);
            writer.WriteValueAsAttribute<int>(XML_NAMESPACE, XML_ATTRIBUTE_analogValue, AnalogValue);
        }
    }
}
