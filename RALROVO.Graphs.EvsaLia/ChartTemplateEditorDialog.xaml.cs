using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel;
using RALROVO.Graphs.EvsaLia.TemplateDataModel;

namespace RALROVO.Graphs.EvsaLia
{
    /// <summary>
    /// Edits a chart template in place: its chart settings, its data points chosen from the
    /// exported data points, and each point's source, normalization and line or bar settings.
    /// </summary>
    public partial class ChartTemplateEditorDialog : Window
    {
        private Template m_ChartTemplate;
        private ExportedDataPoints m_ExportedDataPoints;

        /// <summary>
        /// The template being edited.
        /// </summary>
        public Template ChartTemplate
        {
            get { return m_ChartTemplate; }
            set
            {
                m_ChartTemplate = value;
                DataContext = value;
            }
        }

        /// <summary>
        /// The exported data points that can be added to the template.
        /// </summary>
        public ExportedDataPoints ExportedDataPoints
        {
            get { return m_ExportedDataPoints; }
            set
            {
                m_ExportedDataPoints = value;
                List<JalmeDorExportDataModel.DataPoint> dataPoints = new List<JalmeDorExportDataModel.DataPoint>();
                foreach (Domain domain in value.Items)
                {
                    foreach (Station station in domain.Items)
                    {
                        AddDataPoints(station, dataPoints);
                    }
                }
                lbExportedDataPoints.ItemsSource = dataPoints;
            }
        }

        public ChartTemplateEditorDialog()
        {
            InitializeComponent();
            cbTimeResolution.ItemsSource = Enum.GetValues(typeof(TimeResolution));
            cbBarsType.ItemsSource = Enum.GetValues(typeof(BarsType));
            cbDataSource.ItemsSource = Enum.GetValues(typeof(DataSourceType));
            cbValueInterpretation.ItemsSource = Enum.GetValues(typeof(ValueInterpretation));
            cbVisualization.ItemsSource = Enum.GetValues(typeof(VisualizationType));
        }

        /// <summary>
        /// Collects the data points of a group and of its groups, in tree order.
        /// </summary>
        private static void AddDataPoints(Group group, List<JalmeDorExportDataModel.DataPoint> dataPoints)
        {
            foreach (TreeItem item in group.Items)
            {
                if (item is JalmeDorExportDataModel.DataPoint)
                {
                    dataPoints.Add((JalmeDorExportDataModel.DataPoint)item);
                }
                else if (item is Group)
                {
                    AddDataPoints((Group)item, dataPoints);
                }
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (JalmeDorExportDataModel.DataPoint exportedDataPoint in lbExportedDataPoints.SelectedItems)
            {
                ChartTemplate.DataSource.DataPoints.Add(new TemplateDataModel.DataPoint(exportedDataPoint));
            }
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            TemplateDataModel.DataPoint dataPoint = lbDataPoints.SelectedItem as TemplateDataModel.DataPoint;
            if (dataPoint != null)
            {
                ChartTemplate.DataSource.DataPoints.Remove(dataPoint);
            }
        }

        /// <summary>
        /// Shows whether the chosen data point is drawn as a line or as bars.
        /// </summary>
        private void DataPoints_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TemplateDataModel.DataPoint dataPoint = lbDataPoints.SelectedItem as TemplateDataModel.DataPoint;
            cbVisualization.SelectedItem = (dataPoint == null) ? (object)null : (dataPoint.Visualization is TemplateDataModel.Line ? VisualizationType.Line : VisualizationType.Bar);
        }

        /// <summary>
        /// Gives the chosen data point a new line or bars when the other kind is picked.
        /// </summary>
        private void Visualization_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TemplateDataModel.DataPoint dataPoint = lbDataPoints.SelectedItem as TemplateDataModel.DataPoint;
            if (dataPoint == null || cbVisualization.SelectedItem == null)
            {
                return;
            }
            if ((VisualizationType)cbVisualization.SelectedItem == VisualizationType.Line && !(dataPoint.Visualization is TemplateDataModel.Line))
            {
                dataPoint.Visualization = new TemplateDataModel.Line();
            }
            if ((VisualizationType)cbVisualization.SelectedItem == VisualizationType.Bar && !(dataPoint.Visualization is Bar))
            {
                dataPoint.Visualization = new Bar();
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
