/*
 * Top-level chart template that pairs one GraphSettings with one DataSource. It saves them as
 * graphSettings and dataSource child elements of a chartTemplate node. The constructor creates
 * default children so a fresh template can be used at once. ReadFrom replaces both children with
 * objects built by the reader, in the same order that WriteTo writes them.
 */
using System;
using System.Xml.Serialization;
using RALROVO.Core.Cloning;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Core.TimeAndDate;


namespace RALROVO.Graphs.EvsaLia.TemplateDataModel {
	public class Template : PropertyChangedNotifier, IRalrovoSerializable {

		public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
		public const string XML_NODE_chartTemplate = "chartTemplate";

		private GraphSettings m_GraphSettings;
		public GraphSettings GraphSettings {
			get {
				return m_GraphSettings;
			}

			set {
				m_GraphSettings = value;
			}
		}

		private DataSource m_DataSource;
		public DataSource DataSource {
			get {
				return m_DataSource;
			}

			set {
				m_DataSource = value;
			}
		}

		public Template () {
			InitializeDefaultValues();
		}

		private void InitializeDefaultValues() {
			this.GraphSettings = new GraphSettings();
			this.DataSource = new DataSource();
		}

		public string DefaultName { get { return XML_NODE_chartTemplate; } }

		public void ReadFrom(IReader reader) {

			// These element names are literals that match the children's own XML_NODE_ constants.
			// The setters raise no change notification, so listeners on the old children are not
			// told that the children were swapped.
			this.GraphSettings = reader.ReadObject<GraphSettings>(XML_NAMESPACE, "graphSettings");
			this.DataSource = reader.ReadObject<DataSource>(XML_NAMESPACE, "dataSource");
		}

		public readonly static Guid SerializationTypeGuid =
			new Guid(0x1c07b8a6, 0x6325, 0x4dc0, 0x8c, 0x09, 0xf4, 0xb4, 0xb1, 0x08, 0xad, 0xc5);
		public Guid TypeId { get { return SerializationTypeGuid; } }


		public void WriteTo(IWriter writer) {

			writer.WriteObject(XML_NAMESPACE, "graphSettings", this.GraphSettings);
			writer.WriteObject(XML_NAMESPACE, "dataSource", this.DataSource);
		}
	}
}
