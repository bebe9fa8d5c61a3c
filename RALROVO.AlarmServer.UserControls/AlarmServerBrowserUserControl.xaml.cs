/*
 * Hosts an AlarmServerBrowser view model, hands it the alarm point grid and routes its commands
 * through this control's command bindings. The control listens to the view model's property
 * changes to move the alarm point grid between a tab and the top grid, and to select items in the
 * tree list. Selections from the tree list and from any grid are copied into the view model's
 * SelectedItems and SelectedItem, which the commands act on. Button handlers open column dialogs,
 * clear grid filters and close history query tabs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RALROVO.Controls.Wpf;
using RALROVO.DataModel.Helpers;

using System.Collections.Generic;
using RALROVO.DataModel;
using System.Xml.Serialization;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.AlarmServer.DataModel.View;
using System.ComponentModel;
using RALROVO.Controls.Wpf.TreeListView;
using System.Linq;
using AlarmPoint = RALROVO.AlarmServer.DataModel.Data.AlarmPoint;
using AlarmServerBrowser = RALROVO.AlarmServer.DataModel.View.AlarmServerBrowser;
using AlarmTreeItem = RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem;
using HistoryQuery = RALROVO.AlarmServer.DataModel.View.HistoryQuery;
using TreeDataModel = RALROVO.DataModel.TreeDataModel;


namespace RALROVO.AlarmServer.UserControls
{
    /// <summary>
    /// Interaction logic for AlarmServerBrowserUserControl.xaml
    /// </summary>
    public partial class AlarmServerBrowserUserControl : UserControl
    {
        public AlarmServerBrowserUserControl()
        {
            this.InitializeComponent();

            // InitializeComponent must run first, because it creates the dgAlarmPoints element
            // that the view model receives here.
            this.AlarmServerBrowser = new AlarmServerBrowser();
            this.AlarmServerBrowser.dgAlarmPoints = this.dgAlarmPoints;

            this.AlarmServerBrowser.PropertyChanged += new PropertyChangedEventHandler(AlarmServerBrowser_PropertyChanged);

            // The commands run against the view model, whichever element inside raises them.
            foreach (CommandModel commandModel in this.AlarmServerBrowser.Commands)
            {
                this.CommandBindings.Add(commandModel.CreateCommandBinding(this.AlarmServerBrowser));
            }

            // DataContext is the control itself, so XAML bindings reach the view model through the
            // AlarmServerBrowser dependency property.
            this.DataContext = this;
        }


        /// <summary>
        /// Only "Layout" and "DoSelectItem" are handled; every other property name is ignored.
        /// </summary>
        void AlarmServerBrowser_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Layout":
                    {
                        SetLayout();
                        break;
                    }
                case "DoSelectItem":
                    {
                        this.tlvAlarmPoints.SelectTreeDataModelItem(this.AlarmServerBrowser.DoSelectItem);
                        break;
                    }
            }
        }

        /// <summary>
        /// The Content checks make each case do nothing when the layout is already in place.
        /// gAlarmPoints is taken from its old parent before it is given to the new one, because a
        /// WPF element can have only one logical parent. Simple also selects the history tab, which
        /// loses its alarm point content.
        /// </summary>
        private void SetLayout()
        {
            switch (this.AlarmServerBrowser.Layout)
            {
                case DataModel.View.Layout.Default:
                    {
                        if (this.tiAlarmPoints.Content == null)
                        {
                            this.gTopGrid.Children.Remove(this.gAlarmPoints);
                            this.tiAlarmPoints.Content = gAlarmPoints;
                        }
                        break;
                    }
                case DataModel.View.Layout.Simple:
                    {
                        if (this.tiAlarmPoints.Content != null)
                        {
                            this.tiAlarmPoints.Content = null;
                            this.tiHistory.IsSelected = true;
                            this.gTopGrid.Children.Add(this.gAlarmPoints);
                        }
                        break;
                    }
            }
        }


        public AlarmServerBrowser AlarmServerBrowser
        {
            get { return (AlarmServerBrowser)GetValue(AlarmServerBrowserProperty); }
            set { SetValue(AlarmServerBrowserProperty, value); }
        }
        /// <summary>
        /// Defaults to null; the constructor assigns the instance.
        /// </summary>
        public static readonly DependencyProperty AlarmServerBrowserProperty =
            DependencyProperty.Register("AlarmServerBrowser", typeof(AlarmServerBrowser), typeof(AlarmServerBrowserUserControl), new UIPropertyMetadata(null));



        /// <summary>
        /// Walks the tree depth first, appending each leaf's AlarmPoint in child order. Each leaf
        /// is cast to AlarmTreeItem, and a leaf of another type makes the cast yield null and the
        /// member access throw.
        /// </summary>
        private void GetAlarmPointsInFolder(TreeDataModel treeNode, IList<AlarmPoint> alarmPointList)
        {
            foreach (TreeDataModel item in treeNode.ChildNodes)
                if (item.IsLeaf)
                    alarmPointList.Add((item as AlarmTreeItem).AlarmPoint);
                else
                    GetAlarmPointsInFolder(item, alarmPointList);
        }

        /// <summary>
        /// Odstrani duplikaty, ve smeru od konce uchovava pouze posledni vyskyt
        /// </summary>
        private void RemoveDuplicateAlarmPoints(IList<AlarmPoint> list)
        {
            List<string> ids = new List<string>();

            // Walking backwards lets RemoveAt(i) shift only entries already visited. Ids A, B, A:
            // index 2 records A, index 1 records B, index 0 finds A and is removed, leaving B, A.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (ids.Contains(list[i].Id))
                {
                    list.RemoveAt(i);
                }
                else
                {
                    ids.Add(list[i].Id);
                }
            }
        }
        #region Event handlers
        /// <summary>
        /// The tree has a single selection, so the new item is also the only member of the list; a
        /// null NewValue is dropped by the OfType filter and clears SelectedItem.
        /// </summary>
        private void tlv_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SetSelection(e.NewValue, new object[] { e.NewValue });
        }

        /// <summary>
        /// Passes the selection of the alarm point grid, or of a query's grid inside a tab, to the
        /// view model; selections of other controls in the cells are not the grid's.
        /// </summary>
        private void dg_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dataGrid = e.OriginalSource as DataGrid;
            if (dataGrid != null)
            {
                SetSelection(dataGrid.SelectedItem, dataGrid.SelectedItems);
            }
        }

        /// <summary>
        /// The commands act on SelectedItems and SelectedItem: alarm points and tree nodes only.
        /// </summary>
        private void SetSelection(object selectedItem, System.Collections.IEnumerable selectedItems)
        {
            // The list is cleared before refilling, so it mirrors the current selection, and items
            // that are not DataModelBase are left out. SelectedItem is assigned last, so anything
            // reacting to its change sees the full list.
            this.AlarmServerBrowser.SelectedItems.Clear();
            foreach (DataModelBase item in selectedItems.OfType<DataModelBase>())
            {
                this.AlarmServerBrowser.SelectedItems.Add(item);
            }
            this.AlarmServerBrowser.SelectedItem = selectedItem as DataModelBase;
        }

        /// <summary>
        /// The button's Tag must hold the TreeListView whose columns are edited; the modal dialog
        /// is owned by the application's first window.
        /// </summary>
        private void tlvAlarmPoints_ShowColumnsDialogButton_Click(object sender, RoutedEventArgs e)
        {
            ColumnPropertiesDialog dialog = new ColumnPropertiesDialog(((sender as System.Windows.Controls.Button).Tag as RALROVO.Controls.Wpf.TreeListView.TreeListView).Columns);
            dialog.Owner = System.Windows.Application.Current.Windows[0];
            dialog.ShowDialog();
        }

        /// <summary>
        /// The button's Tag must hold the DataGrid whose filters are cleared.
        /// </summary>
        private void dgAlarmPoints_ClearFilterButton_Click(object sender, RoutedEventArgs e)
        {
            ((sender as System.Windows.Controls.Button).Tag as DataGrid).ClearFilters();
        }

        private void dgAlarmPoints_ShowColumnsDialogButton_Click(object sender, RoutedEventArgs e)
        {
            ColumnPropertiesDialog dialog = new ColumnPropertiesDialog(((sender as System.Windows.Controls.Button).Tag as DataGrid).Columns);
            dialog.Owner = System.Windows.Application.Current.Windows[0];
            dialog.ShowDialog();
        }

        /// <summary>
        /// The close button's Tag is the TabItem, whose DataContext is the query and whose Tag is
        /// the tab control. The new index is computed before the removal: closing the selected tab
        /// at index 2 selects index 1, and closing the selected tab at index 0 gives -1, which
        /// leaves no tab selected. The query is removed from both the History and ActualAlarms
        /// collections.
        /// </summary>
        private void tiCloseHistoryTabButton_Click(object sender, RoutedEventArgs e)
        {
            TabItem tiHistory = (sender as Button).Tag as TabItem;
            HistoryQuery historyQuery = tiHistory.DataContext as HistoryQuery;

            TabControlEx tcExHistory = tiHistory.Tag as TabControlEx;
            bool queryIsSelected = historyQuery == tcExHistory.SelectedItem;
            int index = tcExHistory.SelectedIndex;
            if (queryIsSelected || index >= tcExHistory.Items.Count)
                index--;
            tcExHistory.SelectedIndex = index;
            this.AlarmServerBrowser.History.RemoveHistoryQuery(historyQuery);
            this.AlarmServerBrowser.ActualAlarms.RemoveActualAlarmsQuery(historyQuery);
        }
        #endregion
        private void cbAlarmTrees_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        #region XML related stuff

        public const string XML_NAMESPACE = "http://dev.vendor.example/SCADA";
        public const string XML_NODE_alarmServerBrowser = "alarmServerBrowser";

        #endregion

    }
}
