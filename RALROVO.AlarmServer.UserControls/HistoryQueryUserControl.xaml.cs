/*
 * Shows the alarm-point history of a HistoryQuery data context in a data grid and keeps that
 * query's collection view grouped or sorted to match IsGrouping and SortType. Changes to either
 * property, or to DataContext, all lead to SetGroupingAndSorting, which clears and rebuilds the
 * view's group and sort descriptions. Grid selection is copied into SelectedItem and SelectedItems
 * and then raised again as this control's SelectionChanged event. HistoryQueryUserControlSettings
 * holds the grouping flag and the grid's settings, writes and reads them through IWriter and
 * IReader, and is applied back through LoadSettings, which waits for the grid to initialize if
 * needed.
 */
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.AlarmServer.DataModel.View;
using RALROVO.Controls.Wpf;
using RALROVO.Core.Persistence.Serialization;
using HistoryQuery = RALROVO.AlarmServer.DataModel.View.HistoryQuery;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RALROVO.AlarmServer.UserControls
{
    /// <summary>
    /// Interaction logic for HistoryQueryUserControl.xaml
    /// </summary>
    public partial class HistoryQueryUserControl : UserControl, ILoadSaveSettings
    {
        #region Events

        /// <summary>
        /// Raised after SelectedItem and SelectedItems are updated, with this control as sender and
        /// the grid's own event arguments passed through.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        #endregion

        #region Fields

        /// <summary>
        /// Parsed form of SortType. It stays History while SortType holds its default empty string
        /// or any text that is not recognized.
        /// </summary>
        private HistoryQueryGroupSortType m_SortType = HistoryQueryGroupSortType.History;
        /// <summary>
        /// The last settings given to LoadSettings. They are kept in a field so that a deferred
        /// Initialized handler reads them when the grid finishes initializing.
        /// </summary>
        private HistoryQueryUserControlSettings m_HistoryQueryUserControlSettings = null;

        #endregion

        #region Dependency Properties

        #region SelectedItem

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem",
            typeof(object), typeof(HistoryQueryUserControl),
            new UIPropertyMetadata(null));

        public object SelectedItem
        {
            get
            {
                return (object)GetValue(SelectedItemProperty);
            }
            set
            {
                SetValue(SelectedItemProperty, value);
            }
        }

        #endregion

        #region SelectedItems

        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems",
            typeof(IList), typeof(HistoryQueryUserControl),
            new UIPropertyMetadata(null));

        public IList SelectedItems
        {
            get
            {
                return (IList)GetValue(SelectedItemsProperty);
            }
            set
            {
                SetValue(SelectedItemsProperty, value);
            }
        }

        #endregion

        #region PathCutLevel

        public static readonly DependencyProperty PathCutLevelProperty =
            DependencyProperty.Register("PathCutLevel",
            typeof(int), typeof(HistoryQueryUserControl),
            new UIPropertyMetadata(0, (d, e) =>
            {
                // Forwards the level to the grid's attached property. WPF calls this callback only
                // when the value actually changes, so the default of 0 is never pushed to the
                // grid.
                DataGridAttachedProperties.SetPathCutLevel((d as HistoryQueryUserControl).dgHistoryAlarmPoints, (int)e.NewValue);
            }));

        public int PathCutLevel
        {
            get
            {
                return (int)GetValue(PathCutLevelProperty);
            }
            set
            {
                SetValue(PathCutLevelProperty, value);
            }
        }

        #endregion

        #region IsGrouping

        /// <summary>
        /// Every change re-runs SetGroupingAndSorting, which does nothing until DataContext is a
        /// HistoryQuery.
        /// </summary>
        public static readonly DependencyProperty IsGroupingProperty =
            DependencyProperty.Register("IsGrouping",
            typeof(bool), typeof(HistoryQueryUserControl),
            new UIPropertyMetadata(false, (d, e) =>
            {
                (d as HistoryQueryUserControl).SetGroupingAndSorting();
            }));

        public bool IsGrouping
        {
            get
            {
                return (bool)GetValue(IsGroupingProperty);
            }
            set
            {
                SetValue(IsGroupingProperty, value);
            }
        }

        #endregion

        #region SortType

        public static readonly DependencyProperty SortTypeProperty =
            DependencyProperty.Register("SortType",
            typeof(string), typeof(HistoryQueryUserControl),
            new UIPropertyMetadata(string.Empty, (d, e) =>
            {
                HistoryQueryUserControl hqUserControl = d as HistoryQueryUserControl;

                // The match ignores case, so "History" and "HISTORY" both select History. Any
                // other text leaves both m_SortType and the view as they were.
                if(e.NewValue.ToString().ToLower() == "history")
                {
                    hqUserControl.m_SortType = HistoryQueryGroupSortType.History;
                    hqUserControl.SetGroupingAndSorting();
                }

                if (e.NewValue.ToString().ToLower() == "actualalarms")
                {
                    hqUserControl.m_SortType = HistoryQueryGroupSortType.ActualAlarms;
                    hqUserControl.SetGroupingAndSorting();
                }
            }));

        public string SortType
        {
            get
            {
                return (string)GetValue(SortTypeProperty);
            }
            set
            {
                SetValue(SortTypeProperty, value);
            }
        }

        #endregion

        #endregion

        #region Ctor

        public HistoryQueryUserControl()
        {
            InitializeComponent();
            InitializeProperties();
        }

        private void InitializeProperties()
        {
            var dpd = DependencyPropertyDescriptor.FromProperty(DataContextProperty, typeof(HistoryQueryUserControl));
            // Each time DataContext changes to a HistoryQuery, that query gets a back reference to
            // this control, and its view gets this control's grouping and sorting, which a SortType
            // set before the DataContext could not reach. A DataContext of any other type leaves the
            // previous query's reference in place.
            dpd.AddValueChanged(this, (d, e) =>
            {
                var historyQuery = this.DataContext as RALROVO.AlarmServer.DataModel.View.HistoryQuery;
                if (historyQuery != null)
                    historyQuery.HistoryQueryUserControl = this;
                SetGroupingAndSorting();
            });
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The button's Tag must hold the DataGrid whose filters are cleared.
        /// </summary>
        private void dgHistoryAlarmPoints_ClearFilterButton_Click(object sender, RoutedEventArgs e)
        {
            ((sender as Button).Tag as DataGrid).ClearFilters();
        }

        private void dgHistoryAlarmPoints_ShowColumnsDialogButton_Click(object sender, RoutedEventArgs e)
        {
            var w = new ColumnPropertiesDialog(((sender as Button).Tag as DataGrid).Columns);
            // The dialog is owned by the application's first window, which need not be the window
            // that hosts this control.
            w.Owner = Application.Current.Windows[0];
            w.ShowDialog();
        }

        private void dg_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var list = sender as DataGrid;
            SelectedItem = list.SelectedItem;
            // This takes the grid's own SelectedItems list, not a copy made at this moment.
            SelectedItems = list.SelectedItems;

            if (SelectionChanged != null)
                SelectionChanged(this, e);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the view from scratch; clearing first keeps descriptions from piling up across
        /// repeated calls. Grouping and sorting exclude each other. With grouping on, the only
        /// thing added is a group on the AlarmSequence property, after a comparer chosen by
        /// m_SortType is set on the query's sequence grouping. With grouping off, only sort
        /// descriptions are added.
        /// </summary>
        private void SetGroupingAndSorting()
        {
            HistoryQuery historyQuery = DataContext as HistoryQuery;
            if (historyQuery == null)
                return;

            historyQuery.AlarmPointsHistoryView.GroupDescriptions.Clear();
            historyQuery.AlarmPointsHistoryView.SortDescriptions.Clear();

            if (IsGrouping)
            {
                switch (m_SortType)
                {
                    case HistoryQueryGroupSortType.History:
                        historyQuery.GetHistoryQuery().AlarmSequenceGrouping.AlarmSequenceComparer = new HistoryGroupSortTypeComparer();
                        break;

                    case HistoryQueryGroupSortType.ActualAlarms:
                        historyQuery.GetHistoryQuery().AlarmSequenceGrouping.AlarmSequenceComparer = new ActualAlarmsGroupSortTypeComparer();
                        break;
                }
                // No sort descriptions are added in this branch, so the order of rows inside each
                // group is not set here.
                historyQuery.AlarmPointsHistoryView.GroupDescriptions.Add(new PropertyGroupDescription("AlarmSequence"));
            }
            else
            {
                switch (m_SortType)
                {
                    case HistoryQueryGroupSortType.History:
                        historyQuery.AlarmPointsHistoryView.SortDescriptions.Add(new SortDescription("ClientChangeTime", ListSortDirection.Descending));
                        break;

                    case HistoryQueryGroupSortType.ActualAlarms:
                        // ActualAlarms sorts by GenericState descending first, and by the latest
                        // ClientChangeTime only among rows with an equal GenericState. History
                        // sorts by ClientChangeTime alone.
                        historyQuery.AlarmPointsHistoryView.SortDescriptions.Add(new SortDescription("GenericState", ListSortDirection.Descending));
                        historyQuery.AlarmPointsHistoryView.SortDescriptions.Add(new SortDescription("ClientChangeTime", ListSortDirection.Descending));
                        break;
                }
            }
        }

        /// <summary>
        /// Settings of any other type are ignored. Setting IsGrouping regroups the view only if the
        /// value changes. Grid settings are applied at once when the grid is initialized, and
        /// otherwise from its Initialized event.
        /// </summary>
        public void LoadSettings(IRalrovoSerializable settings)
        {
            if(settings as HistoryQueryUserControlSettings != null)
            {
                m_HistoryQueryUserControlSettings = settings as HistoryQueryUserControlSettings;

                IsGrouping = m_HistoryQueryUserControlSettings.IsGrouping;

                if (dgHistoryAlarmPoints.IsInitialized)
                    dgHistoryAlarmPoints.LoadSettings(m_HistoryQueryUserControlSettings.DataGridSettings);                
                else
                    dgHistoryAlarmPoints.Initialized += (sender, e) =>
                    {
                        dgHistoryAlarmPoints.LoadSettings(m_HistoryQueryUserControlSettings.DataGridSettings);
                    };
            }
        }

        /// <summary>
        /// Builds a new snapshot of the current grouping flag and grid settings; later changes to
        /// the control do not alter it.
        /// </summary>
        public IRalrovoSerializable SaveSettings()
        {
            return new HistoryQueryUserControlSettings(this);
        }

        #endregion
    }

    #region HistoryQueryUserControlSettings

    /// <summary>
    /// Persisted state of HistoryQueryUserControl: the grouping flag is stored as an attribute and
    /// the grid's settings as a child object.
    /// </summary>
    [SerializationGuid("A31C64C9-46CA-4DE3-823E-693486626F7B")]
    public class HistoryQueryUserControlSettings : IRalrovoSerializable
    {
        #region Constants

        public const string XML_NAMESPACE = "http://dev.vendor.example/SCADA";
        public const string XML_ATTRIBUTE_isGrouping = "isGrouping";
        public const string XML_NODE_dataGridSettings = "dataGridSettings";
        public const string XML_NODE_historyQueryUserControlSettings = "historyQueryUserControlSettings";

        #endregion

        #region Fields

        private bool m_IsGrouping;
        private RALROVO.Controls.Wpf.DataGridExtensions.DataGridSettings m_DataGridSettings;

        public bool IsGrouping { get { return m_IsGrouping; } private set { m_IsGrouping = value; } }
        public RALROVO.Controls.Wpf.DataGridExtensions.DataGridSettings DataGridSettings { get { return m_DataGridSettings; } private set { m_DataGridSettings = value; } }

        #endregion

        #region Ctor

        /// <summary>
        /// Used before ReadFrom fills the values; until then IsGrouping is false and
        /// DataGridSettings is null.
        /// </summary>
        public HistoryQueryUserControlSettings()
        { }
        public HistoryQueryUserControlSettings(HistoryQueryUserControl historyQueryUserControl)
        {
            IsGrouping = historyQueryUserControl.IsGrouping;
            // The grid's saved settings are cast with as, so any other returned type is stored as
            // null.
            DataGridSettings = historyQueryUserControl.dgHistoryAlarmPoints.SaveSettings() as RALROVO.Controls.Wpf.DataGridExtensions.DataGridSettings;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The reverse of the capturing constructor. It applies the grid settings directly, without
        /// waiting for the grid to initialize the way LoadSettings does.
        /// </summary>
        public void Update(HistoryQueryUserControl historyQueryUserControl)
        {
            historyQueryUserControl.IsGrouping = IsGrouping;
            historyQueryUserControl.dgHistoryAlarmPoints.LoadSettings(DataGridSettings);
        }

        #endregion

        #region IRalrovoSerializable

        public string DefaultName
        {
            get { return XML_NODE_historyQueryUserControlSettings; }
        }

        /// <summary>
        /// Reads the same attribute and child names, in the same namespace, that WriteTo writes, so
        /// written settings can be read back.
        /// </summary>
        public void ReadFrom(IReader reader)
        {
            IsGrouping = reader.ReadValueAsAttribute<bool>(XML_NAMESPACE, XML_ATTRIBUTE_isGrouping);
            DataGridSettings = reader.ReadObject<RALROVO.Controls.Wpf.DataGridExtensions.DataGridSettings>(XML_NAMESPACE, XML_NODE_dataGridSettings);
        }

        public Guid TypeId
        {
            // Read from the SerializationGuid attribute of the runtime type, so a subclass would
            // report its own type's id.
            get { return SerializationGuidAttribute.GetTypeGuid(GetType()); }
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_isGrouping, IsGrouping);
            writer.WriteObject(XML_NAMESPACE, XML_NODE_dataGridSettings, DataGridSettings);
        }

        #endregion
    }
    #endregion

    /// <summary>
    /// Selects the comparer installed when grouping, or the sort descriptions used when grouping is
    /// off.
    /// </summary>
    public enum HistoryQueryGroupSortType { History, ActualAlarms };
}
