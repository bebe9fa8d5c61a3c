/*
 * Provides the editable metadata tab for an alarm point. The constructor wraps a clone of each
 * metadata item in a view model, so adding, editing and removing rows through the routed commands
 * changes only these copies. UpdateSource writes the list back to the alarm point's dictionary,
 * and the properties dialog calls it when OK is pressed; if it is never called, the alarm point
 * keeps its original metadata. In read-only mode UpdateSource returns without writing anything.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using RALROVO.AlarmServer.DataModel.View;
using System.Windows.Input;
using System.Windows;

using RALROVO.AlarmServer.Shared.Data;

using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.AlarmServer.DataModel.Resources;

namespace RALROVO.AlarmServer.DataModel
{
	/// <summary>
	/// Interaction logic for AlarmPointMetadataTabContent.xaml
	/// </summary>
    public partial class AlarmPointMetadataTabContent : UserControl, IUpdateSource
	{
        public AlarmPoint AlarmPoint
        {
            get
            {
                return m_AlarmPoint;
            }
            set
            {
                m_AlarmPoint = value;
            }
        }

        public ObservableCollection<MetadataItemViewModel> Metadata
        {
            get
            {
                return m_Metadata;
            }
            private set
            {
                m_Metadata = value;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return m_IsReadOnly;
            }
            private set
            {
                m_IsReadOnly = value;
            }
        }

        /// <summary>
        /// alarmPoint must not be null, because its MetadataDictionary is read straight away.
        /// </summary>
        public AlarmPointMetadataTabContent(AlarmPoint alarmPoint, bool isreadOnly)
        {
            InitializeComponent();

            AlarmPoint = alarmPoint;
            IsReadOnly = isreadOnly;

            Metadata = new ObservableCollection<MetadataItemViewModel>();
            // Cloning keeps grid edits away from the alarm point's own items; the rows follow the
            // dictionary's enumeration order.
            foreach (MetadataItem item in alarmPoint.MetadataDictionary.Values)
            {
                Metadata.Add(new MetadataItemViewModel(item.Clone()));
            }

            // DataContext is set only after Metadata is filled, so the grid binds to the complete
            // list.
            DataContext = this;
        }

        private void AddCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Adding is always allowed and does not depend on IsReadOnly.
            e.CanExecute = true;
        }

        private void AddCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A blank item is edited in the dialog and joins the list only when the dialog returns
            // true; on cancel it is thrown away.
            MetadataItemViewModel mdvm = new MetadataItemViewModel(new MetadataItem());
            if (mdvm != null)
            {
                // The owner is the application's first window, not necessarily the properties
                // dialog that hosts this tab.
                MetadataItemEditDialog dlg = new MetadataItemEditDialog() 
                { 
                    Title = RALROVO.AlarmServer.DataModel.Resources.MetadataItemEditDialog.EditMetadataItem, 
                    MetadataItem = mdvm, 
                    Owner = System.Windows.Application.Current.Windows[0] 
                };

                if (dlg.ShowDialog() == true)
                {
                    Metadata.Add(mdvm);
                }
            }
        }

        private void EditCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Edit and remove are enabled only while a grid row is selected.
            if (dataGrid_Metadata.SelectedItem != null)
            {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        private void EditCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MetadataItemViewModel mdvm = dataGrid_Metadata.SelectedItem as MetadataItemViewModel;
            if (mdvm != null)
            {
                MetadataItemEditDialog dlg = new MetadataItemEditDialog() 
                { 
                    Title = RALROVO.AlarmServer.DataModel.Resources.MetadataItemEditDialog.EditMetadataItem, 
                    MetadataItem = mdvm, 
                    Owner = System.Windows.Application.Current.Windows[0] 
                };

                if (dlg.ShowDialog() == true)
                {
                    // Redraws the grid so that values changed in the dialog are shown.
                    dataGrid_Metadata.UpdateLayout();
                }
            }
        }

        private void RemoveCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (dataGrid_Metadata.SelectedItem != null)
            {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        private void RemoveCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // If the selection is not a MetadataItemViewModel, the cast gives null and Remove
            // finds nothing, so the list is unchanged.
            Metadata.Remove(dataGrid_Metadata.SelectedItem as MetadataItemViewModel);
        }

        #region IUpdateSource Members

        /// <summary>
        /// The dictionary is replaced as a whole with the edited list. The list is gathered first, so
        /// when two items share a key, Add throws before the alarm point's dictionary is touched.
        /// </summary>
        public void UpdateSource()
        {
            if (IsReadOnly)
            {
                return;
            }

            // Each item is keyed by its current Key, so renaming a key in the grid stores the item
            // under the new key; a null key makes Add throw before anything is cleared.
            Dictionary<string, MetadataItem> edited = new Dictionary<string, MetadataItem>();
            foreach (MetadataItemViewModel mdetail in Metadata)
            {
                edited.Add(mdetail.MetadataItem.Key, mdetail.MetadataItem);
            }
            // Clearing and then re-adding means rows removed in the grid disappear, and the
            // dictionary afterwards holds the edited clones, not the original items.
            AlarmPoint.MetadataDictionary.Clear();
            foreach (KeyValuePair<string, MetadataItem> entry in edited)
            {
                AlarmPoint.MetadataDictionary.Add(entry.Key, entry.Value);
            }
        }

        #endregion
        private AlarmPoint m_AlarmPoint;
        private bool m_IsReadOnly;
        private ObservableCollection<MetadataItemViewModel> m_Metadata;

    }
}
