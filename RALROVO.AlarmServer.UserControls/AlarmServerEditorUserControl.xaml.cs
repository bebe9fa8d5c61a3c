/*
 * Builds an AlarmServerEditor view model, makes it the DataContext and routes its commands through
 * this control's command bindings. The tree list inside the content template is captured when it
 * loads, so that DoSelectItem changes on the view model can select a node in it. Selections from
 * the tree list and from any grid are copied into the view model as in the browser control. Alarm
 * trees, folders and items that support copy and paste may be dragged, and any drag over the tree
 * is accepted. The remaining handlers open column dialogs, clear filters, close history tabs and
 * select nodes picked from a menu.
 */
using System;
using RALROVO.AlarmServer.DataModel.Data;
using System.Windows.Controls;
using System.Windows;
using RALROVO.AlarmServer.DataModel.View;
using RALROVO.DataModel;
using RALROVO.Controls.Wpf.TreeListView;
using RALROVO.Controls.Wpf.TreeListView.Behaviours;
using RALROVO.DataModel.Helpers;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using System.Linq;
using RALROVO.Controls.Wpf;
using AlarmServerEditor = RALROVO.AlarmServer.DataModel.View.AlarmServerEditor;
using HistoryQuery = RALROVO.AlarmServer.DataModel.View.HistoryQuery;
using TreeDataModel = RALROVO.DataModel.TreeDataModel;

namespace RALROVO.AlarmServer.UserControls
{
    /// <summary>
    /// Interaction logic for AlarmServerEditorUserControl.xaml
    /// </summary>
    public partial class AlarmServerEditorUserControl : UserControl
    {
        /// <summary>
        /// The tree list of the content template, kept when it is loaded.
        /// </summary>
        private RALROVO.Controls.Wpf.TreeListView.TreeListView m_TreeListView;

        public AlarmServerEditorUserControl()
        {
            InitializeComponent();

            // The view model is kept only in DataContext and in the lambda below; SetSelection and
            // the tab close handler recover it by casting DataContext, so replacing DataContext
            // with another type makes those casts yield null.
            AlarmServerEditor alarmServerEditor = new AlarmServerEditor();
            // The commands run against the view model, whichever element inside raises them.
            foreach (CommandModel commandModel in alarmServerEditor.Commands)
            {
                this.CommandBindings.Add(commandModel.CreateCommandBinding(alarmServerEditor));
            }
            // The SelectItem command asks the view to select a node through DoSelectItem.
            alarmServerEditor.PropertyChanged += (sender, e) =>
            {
                // m_TreeListView stays null until tlvAlarmPoints_Loaded runs, so a DoSelectItem
                // raised before then selects nothing.
                if (e.PropertyName == "DoSelectItem" && m_TreeListView != null)
                {
                    m_TreeListView.SelectTreeDataModelItem(alarmServerEditor.DoSelectItem);
                }
            };
            this.DataContext = alarmServerEditor;
        }

        private void tlvAlarmPoints_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the template is reloaded; the field then holds the latest
            // tree list.
            m_TreeListView = sender as RALROVO.Controls.Wpf.TreeListView.TreeListView;
        }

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
            AlarmServerEditor alarmServerEditor = this.DataContext as AlarmServerEditor;
            alarmServerEditor.SelectedItems.Clear();
            foreach (DataModelBase item in selectedItems.OfType<DataModelBase>())
            {
                alarmServerEditor.SelectedItems.Add(item);
            }
            alarmServerEditor.SelectedItem = selectedItem as DataModelBase;
        }


        #region Structure TreeView

        /// <summary>
        /// Drag is allowed with all effects only when the item supports copy and paste and is an
        /// AlarmTree, AlarmTreeFolder or AlarmTreeItem; for anything else args keeps the values it
        /// arrived with.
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

        private void TreeListView_DragOver(object sender, DragEventArgs e)
        {
            // Any drag over the tree is accepted with all effects, and marking the event handled
            // keeps other handlers from overriding that.
            e.Effects = System.Windows.DragDropEffects.All;
            e.Handled = true;
        }

        private void TreeListView_Drop(object sender, DragEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// The button's Tag must hold the TreeListView; the modal dialog is owned by the
        /// application's first window.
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
        /// Unlike the browser, the query is removed before the new index is checked against
        /// Items.Count, and only from History.
        /// </summary>
        private void tiCloseHistoryTabButton_Click(object sender, RoutedEventArgs e)
        {
            TabItem tiHistory = (sender as Button).Tag as TabItem;
            HistoryQuery historyQuery = tiHistory.DataContext as HistoryQuery;

            TabControl tcHistory = tiHistory.Tag as TabControl;
            bool queryIsSelected = historyQuery == tcHistory.SelectedItem;
            int index = tcHistory.SelectedIndex;

            (this.DataContext as AlarmServerEditor).History.RemoveHistoryQuery(tiHistory.DataContext as HistoryQuery);

            if (queryIsSelected || index >= tcHistory.Items.Count)
                index--;

            // Clamps the index so a tab stays selected: closing the selected first tab gives -1,
            // which becomes 0.
            if (index > 0)
                tcHistory.SelectedIndex = index;
            else
                tcHistory.SelectedIndex = 0;
        }



        /// <summary>
        /// The menu item's Tag holds the tree list and its Header holds the node to select there.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            (menuItem.Tag as RALROVO.Controls.Wpf.TreeListView.TreeListView).SelectTreeDataModelItem(menuItem.Header as TreeDataModel);
        }
    }
}
