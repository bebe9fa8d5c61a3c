using System;
using RALROVO.AlarmServer.DataModel.Data;
using System.Windows.Controls;
using System.Windows;
using RALROVO.AlarmServer.DataModel.View;
using RALROVO.DataModel;
using RALROVO.Controls.Wpf.TreeListView;
using RALROVO.Controls.Wpf.TreeListView.Behaviours;
using RALROVO.DataModel.Helpers;
using RALROVO.DataModel.DataAccess;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using System.Linq;
using RALROVO.Controls.Wpf;

using RALROVO.AlarmServer.DataModel.Helpers;

namespace RALROVO.AlarmServer.UserControls
{
    /// <summary>
    /// Interaction logic for AlarmServerEditorUserControl.xaml
    /// </summary>
    public partial class AlarmServerEditorUserControl : UserControl
    {
        public AlarmServerEditorUserControl()
        {
            InitializeComponent();

            // The editor view model becomes the DataContext, which the XAML's ContentControl shows
            // through its template.
            AlarmServerEditor alarmServerEditor = new AlarmServerEditor();
            this.DataContext = alarmServerEditor;
        }


        #region Structure TreeView

        /// <summary>
        /// Only items that support copy and paste and are an alarm tree, folder or item can be
        /// dragged; any other item leaves the drag arguments as they are.
        /// </summary>
        private void TreeListView_PrepareDrag(object draggedItem, RALROVO.Controls.Wpf.TreeListView.PrepareDragArgs args)
        {
            if (args.DraggedItem is RALROVO.DataModel.ICopyPaste)
            {
                if (args.DraggedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTree
                    || args.DraggedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTreeFolder
                    || args.DraggedItem is RALROVO.AlarmServer.DataModel.Data.AlarmTreeItem)
                {

                    args.AllowDrag = true;
                    args.DragEffects = System.Windows.DragDropEffects.All;
                }
            }

        }

        /// <summary>
        /// Marking the event handled with all effects lets any drag over the tree show as
        /// droppable.
        /// </summary>
        private void TreeListView_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = System.Windows.DragDropEffects.All;
            e.Handled = true;
        }

        private void TreeListView_Drop(object sender, DragEventArgs e)
        {
        }
        #endregion

        private void tlvAlarmPoints_ShowColumnsDialogButton_Click(object sender, RoutedEventArgs e)
        {
            ColumnPropertiesDialog dialog = new ColumnPropertiesDialog(((sender as System.Windows.Controls.Button).Tag as RALROVO.Controls.Wpf.TreeListView.TreeListView).Columns);
            dialog.Owner = System.Windows.Application.Current.Windows[0];
            dialog.ShowDialog();
        }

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

        private void tiCloseHistoryTabButton_Click(object sender, RoutedEventArgs e)
        {
            TabItem tiHistory = (sender as Button).Tag as TabItem;
            HistoryQuery historyQuery = tiHistory.DataContext as HistoryQuery;

            // The TabItem's Tag is bound to its ancestor TabControl by the item container style.
            TabControl tcHistory = tiHistory.Tag as TabControl;
            bool queryIsSelected = historyQuery == tcHistory.SelectedItem;
            // The index is captured before removal; after the item is gone, Items.Count is already
            // one less.
            int index = tcHistory.SelectedIndex;

            (this.DataContext as AlarmServerEditor).History.RemoveHistoryQuery(tiHistory.DataContext as HistoryQuery);

            // When the closed tab was selected, or the old index is now past the end, the
            // selection moves one step left.
            if (queryIsSelected || index >= tcHistory.Items.Count)
                index--;

            // Index 0 and anything below it both end up as 0, so the selection never goes
            // negative.
            if (index > 0)
                tcHistory.SelectedIndex = index;
            else
                tcHistory.SelectedIndex = 0;
        }



        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag holds the tree list view and its Header holds the node to
            // select.
            MenuItem menuItem = sender as MenuItem;
            (menuItem.Tag as RALROVO.Controls.Wpf.TreeListView.TreeListView).SelectTreeDataModelItem(menuItem.Header as TreeDataModel);
        }
    }
}
