/*
 * Describes how one series is drawn as a line, with its colour and stroke thickness, and stores
 * both as XML attributes in the shared namespace. New instances start black with a thickness of 1.
 * ReadFrom and WriteTo use the same attribute names, and each setter calls RaisePropertyChanged so
 * that bound views follow changes.
 */
using System;
using System.Xml.Serialization;
using RALROVO.Core.Cloning;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Core.TimeAndDate;
using System.Windows.Media;
using RALROVO.Graphs.EvsaLia.TemplateDataModel;


namespace RALROVO.Graphs.EvsaLia.TemplateDataModel {
	public class Line : PropertyChangedNotifier, IDataVisualization, IRalrovoSerializable {

		public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        public const string XML_ATTRIBUTE_color = "color";
        public readonly Color DEFAULTVALUE_color = Colors.Black;

		public const string XML_ATTRIBUTE_strokeThickness = "strokeThickness";
		/// <summary>
		/// This is a float, while GraphSettings keeps its bar spacing as a double.
		/// </summary>
		public readonly float DEFAULTVALUE_strokeThickness = 1f;

		public const string XML_NODE_line = "line";

		private Color m_Color;
		public Color Color {
			get {
				return m_Color;
			}

			set {
				m_Color = value;
				RaisePropertyChanged("Color");
			}
		}

		private float m_StrokeThickness;
		public float StrokeThickness {
			get {
				return m_StrokeThickness;
			}

			set {
				m_StrokeThickness = value;
				RaisePropertyChanged("StrokeThickness");
			}
		}

		public Line() {
			InitializeDefaultValues();
		}

		/// <summary>
		/// The defaults go through the setters, so each new Line raises two change notifications
		/// while it is being constructed.
		/// </summary>
		private void InitializeDefaultValues() {
			Color = DEFAULTVALUE_color;
			StrokeThickness = DEFAULTVALUE_strokeThickness;
		}

		public string DefaultName { get { return XML_NODE_line; } }

		/// <summary>
		/// Each assignment goes through a setter, so one read raises a notification for Color and
		/// another for StrokeThickness.
		/// </summary>
		public void ReadFrom(IReader reader) {
			Color = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_color, DEFAULTVALUE_color);
			StrokeThickness = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_strokeThickness, DEFAULTVALUE_strokeThickness);
		}

		public readonly static Guid SerializationTypeGuid =
			new Guid(0x31e70438, 0x2177, 0x4455, 0x95, 0x69, 0x41, 0x16, 0x22, 0xf1, 0x30, 0x56);
		public Guid TypeId { get { return SerializationTypeGuid; } }


		public void WriteTo(IWriter writer) {
			writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_color, Color);
			writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_strokeThickness, StrokeThickness);
		}
	}
}
