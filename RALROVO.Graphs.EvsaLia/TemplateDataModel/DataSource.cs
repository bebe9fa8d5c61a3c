/*
 * Holds the list of data points that a chart template draws from, and stores it in the shared XML
 * namespace as a dataPoints list of dataPoint elements. The list starts as an empty
 * ObservableCollection, and ReadFrom puts a new collection in its place rather than filling the
 * existing one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using RALROVO.Core.Cloning;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Core.TimeAndDate;
using System.Collections.ObjectModel;
using RALROVO.Graphs.EvsaLia.TemplateDataModel;


namespace RALROVO.Graphs.EvsaLia.TemplateDataModel {
	public class DataSource : PropertyChangedNotifier, IRalrovoSerializable {

		public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
		public const string XML_LIST_dataPoints = "dataPoints";
		public const string XML_NODE_dataSource = "dataSource";

		private IList<DataPoint> m_DataPoints;
        /// <summary>
        /// Unlike the setters in GraphSettings, this setter raises no change notification.
        /// </summary>
        public IList<DataPoint> DataPoints {
			get {
				return m_DataPoints;
			}

			set {
				m_DataPoints = value;
			}
		}

		public DataSource() {
			InitializeDefaultSettings();
		}

		private void InitializeDefaultSettings() {

            DataPoints = new ObservableCollection<DataPoint>();
		}

		public string DefaultName { get { return XML_NODE_dataSource; } }

		public void ReadFrom(IReader reader) {

            // ObservableCollection copies the items the reader returns, and any handler attached
            // to the previous collection stays on that old instance.
            DataPoints = new ObservableCollection<DataPoint>(reader.ReadListOfObjects<DataPoint>(XML_NAMESPACE, XML_LIST_dataPoints, "dataPoint"));
		}

		public readonly static Guid SerializationTypeGuid =
			new Guid(0x8edab178, 0x6eb7, 0x4420, 0x9a, 0x57, 0x0b, 0x12, 0x78, 0x8a, 0x46, 0xeb);
		public Guid TypeId { get { return SerializationTypeGuid; } }


		public void WriteTo(IWriter writer) {
            writer.WriteListOfObjects<DataPoint>(XML_NAMESPACE, XML_LIST_dataPoints, "dataPoint", DataPoints);
		}
	}
}
