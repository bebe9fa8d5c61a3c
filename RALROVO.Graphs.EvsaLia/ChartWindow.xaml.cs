/*
 * Shows a template's data points over a chosen range of days, using a chain of three filters that
 * the constructor links. LoadData sends a request into the normalize filter on a worker thread.
 * The request travels back to the loader, and the processed data comes back down through
 * ProcessData. The handler moves onto the UI thread, keeps the data and calls DrawChart. DrawChart
 * redraws the whole canvas from the stored data each time, so a resize can simply call it again.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain;
using RALROVO.Graphs.EvsaLia.TemplateDataModel;

namespace RALROVO.Graphs.EvsaLia
{
    /// <summary>
    /// Shows the data points of a template over a time range. The window is the data target of
    /// the chain DataLoader, DigitalAnalogFilter, NormalizeFilter: it sends its data request up
    /// the chain and draws the series that come back, each as the line or the bars that its data
    /// point's visualization describes.
    /// </summary>
    public partial class ChartWindow : Window
    {
        private Template m_Template;
        private DataLoader m_DataLoader = new DataLoader();
        private DigitalAnalogFilter m_DigitalAnalogFilter = new DigitalAnalogFilter();
        private NormalizeFilter m_NormalizeFilter = new NormalizeFilter();
        private ObtainedData m_ObtainedData;
        private DateTime m_From;
        private DateTime m_To;

        /// <summary>
        /// The template to show; set it before the window is shown.
        /// </summary>
        public Template Template
        {
            get { return m_Template; }
            set { m_Template = value; }
        }

        public ChartWindow()
        {
            InitializeComponent();
            // Setting PreviousFilter subscribes each link's request event and the earlier link's
            // ProcessData event, so these two lines fix the order loader, digital-analog filter,
            // normalize filter.
            m_DigitalAnalogFilter.PreviousFilter = m_DataLoader;
            m_NormalizeFilter.PreviousFilter = m_DigitalAnalogFilter;
            // ProcessData may be raised on the worker thread that runs the request, so the handler
            // marshals to the dispatcher.
            m_NormalizeFilter.ProcessData += NormalizeFilter_ProcessData;
            // The last week up to today is shown first.
            dpFrom.SelectedDate = DateTime.Today.AddDays(-7);
            dpTo.SelectedDate = DateTime.Today;
            Loaded += (sender, e) => LoadData();
        }

        /// <summary>
        /// Requests the data of the chosen days, the To day included, on a worker thread.
        /// </summary>
        private void LoadData()
        {
            m_From = dpFrom.SelectedDate ?? DateTime.Today;
            // The end is the last tick of the To day: choosing 10 March gives 10 March
            // 23:59:59.9999999, so that whole day is included.
            m_To = (dpTo.SelectedDate ?? DateTime.Today).AddDays(1).AddTicks(-1);
            // The button stays disabled until the continuation re-enables it. This also covers a
            // faulted request, whose message replaces the Loading text.
            btnLoad.IsEnabled = false;
            tbStatus.Text = "Loading...";
            DataRequestedEventArgs request = new DataRequestedEventArgs(this, Template, m_From, m_To, Template.GraphSettings.TimeResolution);
            // Calling DataRequest on the normalize filter clears a pending cancel on each link it
            // passes through. The continuation runs on a pool thread, so it goes through
            // BeginInvoke before touching controls.
            Task.Run(() => m_NormalizeFilter.DataRequest(request)).ContinueWith(task => Dispatcher.BeginInvoke(new Action(() =>
            {
                btnLoad.IsEnabled = true;
                if (task.IsFaulted)
                {
                    tbStatus.Text = task.Exception.GetBaseException().Message;
                }
            })));
        }

        private void NormalizeFilter_ProcessData(ProcessDataEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                m_ObtainedData = e.ObtainedData;
                DrawChart();
            }));
        }

        /// <summary>
        /// Draws every series scaled to the common range of all values, with the values grid, the
        /// axis names and a legend in the series' colours.
        /// </summary>
        private void DrawChart()
        {
            GraphSettings settings = Template.GraphSettings;
            chartBorder.Background = new SolidColorBrush(settings.BackgroundColor);
            tbLeftAxis.Text = settings.LeftAxisName + (settings.LeftAxisUnits != "" ? " [" + settings.LeftAxisUnits + "]" : "");
            tbBottomAxis.Text = settings.BottomAxisName;
            tbFrom.Text = m_From.ToString();
            tbTo.Text = m_To.ToString();
            chartCanvas.Children.Clear();
            spLegend.Children.Clear();
            // Before the first data arrives, a resize just clears the canvas and axis texts.
            if (m_ObtainedData == null)
            {
                return;
            }
            tbStatus.Text = "";

            // Both bounds start inverted, so min > max afterwards means no series had any value.
            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (DataPointWithValues<double> series in m_ObtainedData.AnalogData)
            {
                foreach (DataPointValue<double> value in series.Values)
                {
                    min = Math.Min(min, value.Value);
                    max = Math.Max(max, value.Value);
                }
            }
            if (min > max)
            {
                tbStatus.Text = "No values in this time range.";
                return;
            }
            // A flat range would make y divide by zero; all values of 5 become the range 4 to 6
            // and are drawn at mid-height.
            if (min == max)
            {
                min -= 1;
                max += 1;
            }
            double width = chartCanvas.ActualWidth;
            double height = chartCanvas.ActualHeight;
            // Maps m_From to 0 and m_To to the canvas width linearly in ticks.
            Func<DateTime, double> x = time => (time - m_From).Ticks * width / (m_To - m_From).Ticks;
            // Canvas Y grows downward, so min maps to height and max to 0.
            Func<double, double> y = value => height - (value - min) * height / (max - min);

            if (settings.ShowValuesGrid)
            {
                // Five lines at the quarters of the range, min and max included.
                for (int i = 0; i <= 4; i++)
                {
                    double value = min + i * (max - min) / 4;
                    chartCanvas.Children.Add(new System.Windows.Shapes.Line { X1 = 0, X2 = width, Y1 = y(value), Y2 = y(value), Stroke = Brushes.LightGray });
                    TextBlock label = new TextBlock { Text = value.ToString("G4"), Foreground = Brushes.Gray };
                    // The lowest label is moved up so that its text stays inside the canvas.
                    Canvas.SetTop(label, Math.Min(y(value), height - 16));
                    chartCanvas.Children.Add(label);
                }
            }

            foreach (DataPointWithValues<double> series in m_ObtainedData.AnalogData)
            {
                // Stays black for a visualization that is neither line nor bar, and the legend
                // still lists the series.
                Color color = Colors.Black;
                TemplateDataModel.Line line = series.DataPoint.Visualization as TemplateDataModel.Line;
                Bar bar = series.DataPoint.Visualization as Bar;
                if (line != null)
                {
                    color = line.Color;
                    Polyline polyline = new Polyline { Stroke = new SolidColorBrush(line.Color), StrokeThickness = line.StrokeThickness };
                    foreach (DataPointValue<double> value in series.Values)
                    {
                        polyline.Points.Add(new Point(x(value.TimeStamp), y(value.Value)));
                    }
                    chartCanvas.Children.Add(polyline);
                }
                else if (bar != null)
                {
                    // Each bar reaches from its value's time to the next value's, down to zero or
                    // to the bottom of the range.
                    color = bar.Fill;
                    // Zero is clamped into the range: with min 3 and max 10 bars start at the
                    // bottom (value 3), with min -5 and max 10 they start at zero.
                    double baseline = y(Math.Max(min, Math.Min(0, max)));
                    for (int i = 0; i < series.Values.Count; i++)
                    {
                        DataPointValue<double> value = series.Values[i];
                        double left = x(value.TimeStamp);
                        // The last bar runs to the right edge of the canvas.
                        double right = (i + 1 < series.Values.Count) ? x(series.Values[i + 1].TimeStamp) : width;
                        Rectangle rectangle = new Rectangle
                        {
                            Width = Math.Max(0, right - left),
                            Height = Math.Abs(baseline - y(value.Value)),
                            Fill = new SolidColorBrush(bar.Fill),
                            Stroke = new SolidColorBrush(bar.StrokeColor),
                            StrokeThickness = bar.StrokeThickness,
                            ToolTip = value.Label != "" ? value.Label : value.ToString()
                        };
                        Canvas.SetLeft(rectangle, left);
                        // The top is whichever end is higher on screen, so negative values hang
                        // below the zero line.
                        Canvas.SetTop(rectangle, Math.Min(baseline, y(value.Value)));
                        chartCanvas.Children.Add(rectangle);
                    }
                }
                spLegend.Children.Add(new TextBlock { Text = series.DataPoint.Name, Foreground = new SolidColorBrush(color) });
            }
        }

        private void LoadButton_Click(object sender, RoutedEventArgs e)
        {
            LoadData();
        }

        private void ChartCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The scale depends on ActualWidth and ActualHeight, so every resize redraws from the
            // stored data.
            DrawChart();
        }

        /// <summary>
        /// A request still running stops when the window closes.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // Sets the cancel flag on the normalize filter and, through AbstractFilter.Cancel, on
            // the links before it. AbstractFilter.OnProcessData then passes no result on while the
            // flag is set.
            m_NormalizeFilter.Cancel();
            base.OnClosed(e);
        }
    }
}
