using System;
using System.Windows.Media;
using RALROVO.Core.Persistence.Serialization;


namespace RALROVO.Graphs.EvsaLia.TemplateDataModel
{
    /// <summary>
    /// Bar implements IDataVisualization to provide a data model for creating bar charts with features for
    /// visualization, e.g. coloring and/or labeling standard data like setpoints and min/max and for
    /// persisting itself as part of a whole chart in a file or any other IO stream.
    /// </summary>
    public class Bar : PropertyChangedNotifier, IDataVisualization, IRalrovoSerializable
    {
        //XML
        public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";
        public const string XML_ATTRIBUTE_fill = "fill";
        public const string XML_ATTRIBUTE_strokeColor = "strokeColor";
        public const string XML_ATTRIBUTE_strokeThickness = "strokeThickness";
        public const string XML_NODE_bar = "bar";

        //Default Values
        public readonly Color DEFAULTVALUE_fill = Colors.LightBlue;
        public readonly Color DEFAULTVALUE_strokeColor = Colors.Black;
        public const double DEFAULTVALUE_strokeThickness = 1d;

        //Private Fields
        private Color m_Fill;               // <-- Properties backing fields
        private Color m_StrokeColor;
        private double m_StrokeThickness;


        #region Properties
        /// <summary>
        /// Gets or sets the fill color of a bar in a chart.
        /// </summary>
        public Color Fill
        {
            get { return m_Fill; }
            set
            {
                m_Fill = value;
                RaisePropertyChanged("Fill");
            }
        }
        /// <summary>
        /// Gets or sets the stroke color of a bar in a chart.
        /// </summary>
        public Color StrokeColor
        {
            get { return m_StrokeColor; }
            set
            {
                m_StrokeColor = value;
                RaisePropertyChanged("StrokeColor");
            }
        }
        /// <summary>
        /// Gets or sets the stroke thickness of a bar in a chart.
        /// </summary>
        public double StrokeThickness
        {
            get { return m_StrokeThickness; }
            set
            {
                m_StrokeThickness = value;
                RaisePropertyChanged("StrokeThickness");
            }
        }
        #endregion


        #region Construction
        /// <summary>
        /// Going through the setters means the defaults raise PropertyChanged just like user edits
        /// do.
        /// </summary>
        public Bar()
        {
            InitializeDefaultValues();
        }
        private void InitializeDefaultValues()
        {
            Fill = DEFAULTVALUE_fill;
            StrokeColor = DEFAULTVALUE_strokeColor;
            StrokeThickness = DEFAULTVALUE_strokeThickness;
        }
        #endregion


        #region IRalrovoSerializable implementation

        public string DefaultName
        {
            get { return XML_NODE_bar; }
        }
        /// <summary>
        /// Any attribute missing from the file falls back to its default, so older or partial files
        /// still load.
        /// </summary>
        public void ReadFrom(IReader reader)
        {
            Fill = reader.ReadValueAsAttribute<Color>(RALROVO.Graphs.EvsaLia.TemplateDataModel.Bar.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.Bar.XML_ATTRIBUTE_fill, DEFAULTVALUE_fill);
            StrokeColor = reader.ReadValueAsAttribute<Color>(RALROVO.Graphs.EvsaLia.TemplateDataModel.Bar.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.Bar.XML_ATTRIBUTE_strokeColor, DEFAULTVALUE_strokeColor);
            StrokeThickness = reader.ReadValueAsAttribute<double>(RALROVO.Graphs.EvsaLia.TemplateDataModel.Bar.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.Bar.XML_ATTRIBUTE_strokeThickness, DEFAULTVALUE_strokeThickness);
        }
        public Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }
        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute<Color>(RALROVO.Graphs.EvsaLia.TemplateDataModel.Bar.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.Bar.XML_ATTRIBUTE_fill, Fill);
            writer.WriteValueAsAttribute<Color>(RALROVO.Graphs.EvsaLia.TemplateDataModel.Bar.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.Bar.XML_ATTRIBUTE_strokeColor, StrokeColor);
            writer.WriteValueAsAttribute<double>(RALROVO.Graphs.EvsaLia.TemplateDataModel.Bar.XML_NAMESPACE, RALROVO.Graphs.EvsaLia.TemplateDataModel.Bar.XML_ATTRIBUTE_strokeThickness, StrokeThickness);
        }
        /// <summary>
        /// This GUID identifies Bar in the abstract-type map of the serializer. Changing it would
        /// make templates already saved with this type unreadable.
        /// </summary>
        public static readonly Guid SerializationTypeGuid = new Guid("D3660C65-E21B-4162-9659-05042CF7ADA9");
        #endregion

    }
}
