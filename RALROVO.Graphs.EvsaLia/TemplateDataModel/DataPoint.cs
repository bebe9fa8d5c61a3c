/*
 * Builds a chart-template data point that wraps an exported data point and adds the settings
 * needed to read its values: source type, directory and station, database connection, value range,
 * normalization and a visualization. Building it from an exported point first sets all defaults,
 * then walks up the exported tree to copy the station name and the domain's directory and database
 * values. The identity properties (Id, RcAddr, Name, Type and the SoftPlc values) are read-only
 * and pass through to the wrapped point, with empty or Unknown results when there is none.
 * ReadFrom and WriteTo move every setting as an XML attribute and the visualization and wrapped
 * point as child elements; an attribute missing on read takes its default value.
 */
using System;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel;

namespace RALROVO.Graphs.EvsaLia.TemplateDataModel
{
    /// <summary>
    /// The DataPoint combines RingCon meta-data of an exported data point and its data source settings
    /// with visual data for persisting itself as part of a whole chart in a file or any other
    /// IO stream.
    /// </summary>
    public class DataPoint : PropertyChangedNotifier, IRalrovoSerializable
    {
        //XML
        public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        /// <summary>
        /// Attribute names used by both WriteTo and ReadFrom; renaming one stops existing template
        /// files from restoring that value.
        /// </summary>
        public const string XML_ATTRIBUTE_dataSource = "dataSource";
        public const string XML_ATTRIBUTE_dirPath = "dirPath";
        public const string XML_ATTRIBUTE_station = "station";
        public const string XML_ATTRIBUTE_ralrovoDbUri = "ralrovoDbUri";
        public const string XML_ATTRIBUTE_ralrovoDbUser = "ralrovoDbUser";
        public const string XML_ATTRIBUTE_ralrovoDbPassword = "ralrovoDbPassword";
        public const string XML_ATTRIBUTE_normalize = "normalize";
        public const string XML_ATTRIBUTE_minValue = "minValue";
        public const string XML_ATTRIBUTE_maxValue = "maxValue";
        public const string XML_ATTRIBUTE_valueInterpretation = "valueInterpretation";
        /// <summary>
        /// Child element names for the visualization and the wrapped exported point.
        /// </summary>
        public const string XML_NODE_visualization = "visualization";
        public const string XML_NODE_rcExportedDataPoint = "rcExportedDataPoint";
        public const string XML_NODE_dataPoint = "dataPoint";

        //Default Values
        public const DataSourceType DEFAULTVALUE_dataSource = DataSourceType.JalmeDorDb;
        /// <summary>
        /// Empty defaults remain when the tree walk finds no station or domain.
        /// </summary>
        public const string DEFAULTVALUE_dirPath = "";
        public const string DEFAULTVALUE_station = "";
        public const string DEFAULTVALUE_ralrovoDbUri = "";
        public const string DEFAULTVALUE_ralrovoDbUser = "";
        public const string DEFAULTVALUE_ralrovoDbPassword = "";
        public const bool DEFAULTVALUE_normalize = false;
        public const double DEFAULTVALUE_minValue = 0d;
        /// <summary>
        /// The default range is 0 to 100.
        /// </summary>
        public const double DEFAULTVALUE_maxValue = 100d;
        public const ValueInterpretation DEFAULTVALUE_valueInterpretation = ValueInterpretation.Current;

        //Private Fields
        private DataSourceType m_DataSource; // <-- Properties backing fields

        /// <summary>
        /// Filled by the tree walk during construction, or by ReadFrom.
        /// </summary>
        private string m_DirPath;
        private string m_Station;
        private string m_RalrovoDbUri;
        private string m_RalrovoDbUser;
        private string m_RalrovoDbPassword;
        private bool m_Normalize;
        private double m_MinValue;
        private double m_MaxValue;
        private ValueInterpretation m_ValueInterpretation;
        /// <summary>
        /// Never null right after construction, since the defaults create a Bar; ReadFrom replaces
        /// it with whatever the reader returns.
        /// </summary>
        private IDataVisualization m_Visualization;
        /// <summary>
        /// Stays null when the parameterless constructor is used, until ReadFrom sets it.
        /// </summary>
        private JalmeDorExportDataModel.DataPoint m_RcExportedDataPoint;

        /// <summary>
        /// Gets or sets the data source type
        /// </summary>
        public DataSourceType DataSource
        {
            get { return m_DataSource; }
            set
            {
                m_DataSource = value;
                RaisePropertyChanged("DataSource");
            }
        }
        /// <summary>
        /// Gets the id of the ringcon data point
        /// </summary>
        public string Id
        {
            get 
            {
                // Each identity getter follows this pattern: the wrapped point's value, or an
                // empty string when there is no wrapped point.
                if (RcExportedDataPoint != null)
                {
                    return RcExportedDataPoint.Id;
                }
                return String.Empty;
            }
        }
        /// <summary>
        /// Gets or sets the directory path in the file system
        /// </summary>
        public string DirPath
        {
            get { return m_DirPath; }
            set
            {
                m_DirPath = value;
                RaisePropertyChanged("DirPath");
            }
        }
        /// <summary>
        /// Gets or sets the station to explore
        /// </summary>
        public string Station
        {
            get { return m_Station; }
            set
            {
                m_Station = value;
                RaisePropertyChanged("Station");
            }
        }
        /// <summary>
        /// Gets or sets RalrovoDb uri
        /// </summary>
        public string RalrovoDbUri
        {
            get { return m_RalrovoDbUri; }
            set
            {
                m_RalrovoDbUri = value;
                RaisePropertyChanged("RalrovoDbUri");
            }
        }
        /// <summary>
        /// Gets or sets RalrovoDb user
        /// </summary>
        public string RalrovoDbUser
        {
            get { return m_RalrovoDbUser; }
            set
            {
                m_RalrovoDbUser = value;
                RaisePropertyChanged("RalrovoDbUser");
            }
        }
        /// <summary>
        /// Gets or sets RalrovoDb password
        /// </summary>
        public string RalrovoDbPassword
        {
            get { return m_RalrovoDbPassword; }
            set
            {
                m_RalrovoDbPassword = value;
                RaisePropertyChanged("RalrovoDbPassword");
            }
        }
        /// <summary>
        /// Gets the ring con address (to get the value from the system)
        /// </summary>
        public string RcAddr
        {
            get 
            {
                if (RcExportedDataPoint != null)
                {
                    return RcExportedDataPoint.RcAddr;
                }
                return String.Empty;
            }
        }
        /// <summary>
        /// Gets the name of the ring con visualization
        /// </summary>
        public string Name
        {
            get 
            {
                if (RcExportedDataPoint != null)
                {
                    return RcExportedDataPoint.Name;
                }
                return String.Empty;
            }
        }
        /// <summary>
        /// Gets the type of the ring con data point
        /// </summary>
        public DataPointType Type
        {
            get 
            {
                if (RcExportedDataPoint != null)
                {
                    return RcExportedDataPoint.Type;
                }
                // Unknown stands in when no exported point is wrapped.
                return DataPointType.Unknown;
            }
        }
        /// <summary>
        /// Gets the SoftPlc rt id
        /// </summary>
        public string SoftPlcRtId
        {
            get 
            {
                if (RcExportedDataPoint != null)
                {
                    return RcExportedDataPoint.SoftPlcRtId;
                }
                return String.Empty;
            }
        }
        /// <summary>
        /// Gets the SoftPlc variable guid
        /// </summary>
        public string SoftPlcVariableGuid
        {
            get 
            {
                if (RcExportedDataPoint != null)
                {
                    return RcExportedDataPoint.SoftPlcVariableGuid;
                }
                return String.Empty;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether to normalize read values
        /// </summary>
        public bool Normalize
        {
            get { return m_Normalize; }
            set
            {
                m_Normalize = value;
                RaisePropertyChanged("Normalize");
            }
        }
        /// <summary>
        /// Gets or sets the minimum value
        /// </summary>
        public double MinValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                RaisePropertyChanged("MinValue");
            }
        }
        /// <summary>
        /// Gets or sets the maximum value
        /// </summary>
        public double MaxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                RaisePropertyChanged("MaxValue");
            }
        }
        /// <summary>
        /// Gets or sets the value interpretation
        /// </summary>
        public ValueInterpretation ValueInterpretation
        {
            get { return m_ValueInterpretation; }
            set
            {
                m_ValueInterpretation = value;
                RaisePropertyChanged("ValueInterpretation");
            }
        }
        /// <summary>
        /// Gets or sets the data visualization
        /// </summary>
        public IDataVisualization Visualization
        {
            get { return m_Visualization; }
            set
            {
                m_Visualization = value;
                RaisePropertyChanged("Visualization");
            }
        }
        /// <summary>
        /// Gets the ring con exported data point
        /// </summary>
        public JalmeDorExportDataModel.DataPoint RcExportedDataPoint
        {
            get { return m_RcExportedDataPoint; }
            // Assigned only by the constructor and by ReadFrom.
            private set { m_RcExportedDataPoint = value; }
        }


        #region Construction
        /// <summary>
        /// Passes null, so only the defaults are applied and no tree walk takes place.
        /// </summary>
        public DataPoint() : this(null)
        {
        }
        public DataPoint(JalmeDorExportDataModel.DataPoint rcExportedDataPoint)
        {
            // Defaults go first, so any value the tree walk does not find keeps its default.
            InitializeDefaultValues();
            if (rcExportedDataPoint != null)
            {
                RcExportedDataPoint = rcExportedDataPoint;
                WalkUpTheTreeSearchForDomainAndFillValues(rcExportedDataPoint);
            }
        }

        private void InitializeDefaultValues()
        {
            DataSource = DEFAULTVALUE_dataSource;
            DirPath = DEFAULTVALUE_dirPath;
            Station = DEFAULTVALUE_station;
            RalrovoDbUri = DEFAULTVALUE_ralrovoDbUri;
            RalrovoDbUser = DEFAULTVALUE_ralrovoDbUser;
            RalrovoDbPassword = DEFAULTVALUE_ralrovoDbPassword;
            Normalize = DEFAULTVALUE_normalize;
            MinValue = DEFAULTVALUE_minValue;
            MaxValue = DEFAULTVALUE_maxValue;
            ValueInterpretation = DEFAULTVALUE_valueInterpretation;
            Visualization = new Bar();
        }

        /// <summary>
        /// Starts at the parent and stops at the first Domain. A Station passed on the way sets the
        /// station name, and a later Station nearer the domain overwrites it. For example, point →
        /// Group → Station "North" → Domain gives Station "North" and the domain's DirPath and
        /// database values. Without a Domain, the walk runs to the root and the directory and
        /// database values keep their defaults.
        /// </summary>
        private void WalkUpTheTreeSearchForDomainAndFillValues(TreeItem treeItem)
        {
            TreeItem currentItem = treeItem.Parent;

            while (currentItem != null)
            {
                if (currentItem is RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel.Station)
                {
                    RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel.Station station = currentItem as RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel.Station;
                    Station = station.Name;
                }
                if (currentItem is RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel.Domain)
                {
                    RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel.Domain domain = currentItem as RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel.Domain;
                    DirPath = domain.DirPath;
                    RalrovoDbUri = domain.RalrovoDbUri;
                    RalrovoDbUser = domain.RalrovoDbUser;
                    RalrovoDbPassword = domain.RalrovoDbPassword;
                    // Ancestors above the first domain are never looked at.
                    return;
                }

                currentItem = currentItem.Parent;
            }
        }
        #endregion


        #region IRalrovoSerializable implementation

        public string DefaultName
        {
            get { return XML_NODE_dataPoint; }
        }
        public void ReadFrom(IReader reader)
        {
            // Read as text rather than as the enum so the legacy name can be mapped before
            // parsing.
            string dataSource = reader.ReadValueAsAttribute<string>(RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_ATTRIBUTE_dataSource, DEFAULTVALUE_dataSource.ToString());
            // The value "esgdb", in any letter case, is mapped to JalmeDorDb before parsing, so
            // files that use that name still load.
            if (dataSource.ToLowerInvariant() == "esgdb")
            {
                dataSource = "JalmeDorDb";
            }
            // Parsing ignores case. Text that still fails to parse leaves the zero value of
            // DataSourceType, which may differ from DEFAULTVALUE_dataSource.
            Enum.TryParse<DataSourceType>(dataSource, true, out m_DataSource);
            DirPath = reader.ReadValueAsAttribute<string>(RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_ATTRIBUTE_dirPath, DEFAULTVALUE_dirPath);
            Station = reader.ReadValueAsAttribute<string>(RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_ATTRIBUTE_station, DEFAULTVALUE_station);
            RalrovoDbUri = reader.ReadValueAsAttribute<string>(RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_ATTRIBUTE_ralrovoDbUri, DEFAULTVALUE_ralrovoDbUri);
            RalrovoDbUser = reader.ReadValueAsAttribute<string>(RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_ATTRIBUTE_ralrovoDbUser, DEFAULTVALUE_ralrovoDbUser);
            RalrovoDbPassword = reader.ReadValueAsAttribute<string>(RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_ATTRIBUTE_ralrovoDbPassword, DEFAULTVALUE_ralrovoDbPassword);
            Normalize = reader.ReadValueAsAttribute<bool>(RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_ATTRIBUTE_normalize, DEFAULTVALUE_normalize);
            MinValue = reader.ReadValueAsAttribute<double>(RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_ATTRIBUTE_minValue, DEFAULTVALUE_minValue);
            MaxValue = reader.ReadValueAsAttribute<double>(RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_ATTRIBUTE_maxValue, DEFAULTVALUE_maxValue);
            // These values come straight from the attributes; the tree walk is not repeated on
            // load.
            ValueInterpretation = reader.ReadValueAsAttribute<ValueInterpretation>(RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_ATTRIBUTE_valueInterpretation, DEFAULTVALUE_valueInterpretation);

            // The element's type id decides the concrete class, so its type must be registered
            // first, as LoadTemplate does for Line and Bar.
            Visualization = (IDataVisualization)reader.ReadAbstractObject(RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_NODE_visualization);
            RcExportedDataPoint = reader.ReadObject<RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel.DataPoint>(RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.DataPoint.XML_NODE_rcExportedDataPoint);
        }

        public Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }
        public void WriteTo(IWriter writer)
        {
            // The source type is written under its enum name, so a file loaded with the legacy
            // value is saved back as "JalmeDorDb".
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_dataSource, DataSource);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_dirPath, DirPath);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_station, Station);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_ralrovoDbUri, RalrovoDbUri);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_ralrovoDbUser, RalrovoDbUser);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_ralrovoDbPassword, RalrovoDbPassword);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_normalize, Normalize);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_minValue, MinValue);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_maxValue, MaxValue);
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_valueInterpretation, ValueInterpretation);

            // The visualization must also implement IRalrovoSerializable for this cast to succeed;
            // Bar does.
            writer.WriteAbstractObject(XML_NAMESPACE, XML_NODE_visualization, (IRalrovoSerializable)Visualization);
            writer.WriteObject(XML_NAMESPACE, XML_NODE_rcExportedDataPoint, RcExportedDataPoint);
        }
        /// <summary>
        /// TypeId returns this GUID to identify the type in written files; changing it stops files
        /// written earlier from matching.
        /// </summary>
        public static readonly Guid SerializationTypeGuid = new Guid("90201AFE-B6C1-4B92-96B2-5F22E15C5FA1");
        #endregion 
    }
}
