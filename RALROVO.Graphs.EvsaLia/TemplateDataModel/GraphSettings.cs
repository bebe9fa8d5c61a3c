/*
 * Holds the chart-wide display options of a template: bar layout, spacing between bar groups, axis
 * captions and units, grid visibility, background colour and time resolution. Each option maps to
 * one XML attribute in the shared namespace. The constructor sets every property from its
 * DEFAULTVALUE_ member, ReadFrom sets each one again from the reader, and WriteTo writes them back
 * in the same order. Every setter calls RaisePropertyChanged with the property's name, so anything
 * listening hears about changes made during construction and reads as well as direct assignments.
 */
using System;
using System.Xml.Serialization;
using RALROVO.Core.Cloning;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Core.TimeAndDate;
using System.Windows.Media;
using RALROVO.Graphs.EvsaLia.TemplateDataModel;


namespace RALROVO.Graphs.EvsaLia.TemplateDataModel {
	public class GraphSettings : PropertyChangedNotifier, IRalrovoSerializable {

		public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        public const string XML_ATTRIBUTE_barsType = "barsType";
        /// <summary>
        /// This is a readonly instance field, not a const. Like the other readonly defaults it is
        /// initialised before the constructor body runs, so InitializeDefaultValues can already
        /// read it.
        /// </summary>
        public readonly BarsType DEFAULTVALUE_barsType = BarsType.Group;

        public const string XML_ATTRIBUTE_spaceBetweenBarGroups = "spaceBetweenBarGroups";
        /// <summary>
        /// This is a double, so a stored value such as 4.5 keeps its fraction. No range check is
        /// made anywhere in this class, so zero or negative spacing is accepted as given.
        /// </summary>
        public const double DEFAULTVALUE_spaceBetweenBarGroups = 4;

        public const string XML_ATTRIBUTE_bottomAxisName = "bottomAxisName";
		public const string DEFAULTVALUE_bottomAxisName = "";
		
		public const string XML_ATTRIBUTE_leftAxisName = "leftAxisName";
        public const string DEFAULTVALUE_leftAxisName = "";
		
		public const string XML_ATTRIBUTE_leftAxisUnits = "leftAxisUnits";
		public const string DEFAULTVALUE_leftAxisUnits = "";
		
		public const string XML_ATTRIBUTE_showValuesGrid = "showValuesGrid";
		public const bool DEFAULTVALUE_showValuesGrid = true;

		public const string XML_ATTRIBUTE_backgroundColor = "backgroundColor";
        public readonly Color DEFAULTVALUE_backgroundColor = Colors.White;

		public const string XML_ATTRIBUTE_timeResolution = "timeResolution";
        /// <summary>
        /// Year is the coarsest member of TimeResolution, so a new instance starts at the widest
        /// time step.
        /// </summary>
        public readonly TimeResolution DEFAULTVALUE_timeResolution = TimeResolution.Year;

		public const string XML_NODE_graphSettings = "graphSettings";

        private BarsType m_BarsType;
        public BarsType BarsType
        {
            get
            {
                return m_BarsType;
            }

            set
            {
                m_BarsType = value;
                // The notification is raised on every assignment, even when the value is
                // unchanged. The string literal must be changed by hand if the property is
                // renamed, and the same holds for every setter below.
                RaisePropertyChanged("BarsType");
            }
        }

        private double m_SpaceBetweenBarGroups;
        public double SpaceBetweenBarGroups
        {
            get
            {
                return m_SpaceBetweenBarGroups;
            }

            set
            {
                m_SpaceBetweenBarGroups = value;
                RaisePropertyChanged("SpaceBetweenBarGroups");
            }
        }

		private string m_BottomAxisName;
		public string BottomAxisName {
			get {
				return m_BottomAxisName;
			}

			set {
				m_BottomAxisName = value;
				RaisePropertyChanged("BottomAxisName");
			}
		}

		private string m_LeftAxisName;
		public string LeftAxisName {
			get {
				return m_LeftAxisName;
			}

			set {
				m_LeftAxisName = value;
				RaisePropertyChanged("LeftAxisName");
			}
		}

		private string m_LeftAxisUnits;
		public string LeftAxisUnits {
			get {
				return m_LeftAxisUnits;
			}

			set {
				m_LeftAxisUnits = value;
				RaisePropertyChanged("LeftAxisUnits");
			}
		}

		private bool m_ShowValuesGrid;
		public bool ShowValuesGrid {
			get {
				return m_ShowValuesGrid;
			}

			set {
				m_ShowValuesGrid = value;
				RaisePropertyChanged("ShowValuesGrid");
			}
		}

		private Color m_BackgroundColor;
		public Color BackgroundColor {
			get {
				return m_BackgroundColor;
			}

			set {
				m_BackgroundColor = value;
				RaisePropertyChanged("BackgroundColor");
			}
		}

        private TimeResolution m_TimeResolution;
        public TimeResolution TimeResolution
        {
            get
            {
                return m_TimeResolution;
            }

            set
            {
                m_TimeResolution = value;
                RaisePropertyChanged("TimeResolution");
            }
        }

		public GraphSettings() {
			InitializeDefaultValues();
		}

		/// <summary>
		/// Defaults are assigned through the public setters rather than the fields, so construction
		/// already raises one change notification per property, eight in all.
		/// </summary>
		private void InitializeDefaultValues() {

            this.BarsType = DEFAULTVALUE_barsType;
            SpaceBetweenBarGroups = DEFAULTVALUE_spaceBetweenBarGroups;
			BottomAxisName = DEFAULTVALUE_bottomAxisName;
			LeftAxisName = DEFAULTVALUE_leftAxisName;
			LeftAxisUnits = DEFAULTVALUE_leftAxisUnits;
			ShowValuesGrid = DEFAULTVALUE_showValuesGrid;
			BackgroundColor = DEFAULTVALUE_backgroundColor;
			this.TimeResolution = DEFAULTVALUE_timeResolution;
		}

		public string DefaultName { get { return XML_NODE_graphSettings; } }

		/// <summary>
		/// Every property is replaced one attribute at a time, in the same order that WriteTo
		/// writes them. Each assignment raises its own notification, so a listener sees eight
		/// notifications for one read.
		/// </summary>
		public void ReadFrom(IReader reader) {

            this.BarsType = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_barsType, DEFAULTVALUE_barsType);
            SpaceBetweenBarGroups = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_spaceBetweenBarGroups, DEFAULTVALUE_spaceBetweenBarGroups);
			BottomAxisName = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_bottomAxisName, DEFAULTVALUE_bottomAxisName);
			LeftAxisName = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_leftAxisName, DEFAULTVALUE_leftAxisName);
			LeftAxisUnits = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_leftAxisUnits, DEFAULTVALUE_leftAxisUnits);
			ShowValuesGrid = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_showValuesGrid, DEFAULTVALUE_showValuesGrid);
			BackgroundColor = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_backgroundColor, DEFAULTVALUE_backgroundColor);
			this.TimeResolution = reader.ReadValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_timeResolution, this.TimeResolution);
		}

		/// <summary>
		/// TypeId returns this value, and every instance reports the same one.
		/// </summary>
		public readonly static Guid SerializationTypeGuid =
			new Guid(0x297fdfdd, 0x9d71, 0x4a41, 0xab, 0xaa, 0x0a, 0x53, 0x03, 0xef, 0x89, 0x4f);
		public Guid TypeId { get { return SerializationTypeGuid; } }

		/// <summary>
		/// All eight settings are written as attributes under XML_NAMESPACE, using the same names
		/// that ReadFrom looks up. Renaming an XML_ATTRIBUTE_ constant therefore changes the stored
		/// format, and data written with the earlier name would no longer be found.
		/// </summary>
		public void WriteTo(IWriter writer) {
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_barsType, this.BarsType);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_spaceBetweenBarGroups, SpaceBetweenBarGroups);
			writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_bottomAxisName, BottomAxisName);
			writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_leftAxisName, LeftAxisName);
			writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_leftAxisUnits, LeftAxisUnits);
			writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_showValuesGrid, ShowValuesGrid);
			writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_backgroundColor, BackgroundColor);
			writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_timeResolution, this.TimeResolution);
		}
	}
}
