/*
 * Lets the user pick a subset of the given alarm points with two grids: the available points and
 * the chosen ones. Add copies the rows selected in the first grid into SelectedAlarmPoints and
 * skips points already there; Remove takes the rows selected in the second grid out again. OK
 * closes with DialogResult true, and the caller then reads SelectedAlarmPoints.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.Controls.Wpf;
using RALROVO.AlarmServer.DataModel.Resources;

namespace RALROVO.AlarmServer.DataModel
{
    /// <summary>
    /// Interaction logic for AlarmPointSelectionDialog.xaml
    /// </summary>
    public partial class AlarmPointSelectionDialog : IconlessWindow
    {
        public List<AlarmPoint> AlarmPoints
        {
            get
            {
                return m_AlarmPoints;
            }
            private set
            {
                m_AlarmPoints = value;
            }
        }

        public ObservableCollection<AlarmPoint> SelectedAlarmPoints
        {
            get
            {
                return m_SelectedAlarmPoints;
            }
            private set
            {
                m_SelectedAlarmPoints = value;
            }
        }

		/// <summary>
		/// Both collections are created at declaration so the constructor can fill AlarmPoints
		/// before InitializeComponent builds the bindings.
		/// </summary>
		private List<AlarmPoint> m_AlarmPoints = new List<AlarmPoint>();
		private ObservableCollection<AlarmPoint> m_SelectedAlarmPoints = new ObservableCollection<AlarmPoint>();

        public AlarmPointSelectionDialog(IList<AlarmPoint> alarmPoints)
        {
            //initial all view model alarmpoints collection
            AlarmPoints.AddRange(alarmPoints);

            InitializeComponent();

            DataContext = this;
        }

        private void AddCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The null checks let the command be queried before the grid fields are assigned and
            // while nothing is selected.
            if (dataGrid_AlarmPoints != null &&
                dataGrid_AlarmPoints.SelectedItems != null &&
                dataGrid_AlarmPoints.SelectedItems.Count > 0)
            {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        private void AddCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (AlarmPoint alarmPointViewModel in dataGrid_AlarmPoints.SelectedItems)
            {
                // Contains uses AlarmPoint's equality, so adding a point that is already selected
                // leaves just one entry.
                if (!SelectedAlarmPoints.Contains(alarmPointViewModel))
                {
                    SelectedAlarmPoints.Add(alarmPointViewModel);
                }
            }
        }

        private void RemoveCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (dataGrid_SelectedAlarmPoints != null &&
                dataGrid_SelectedAlarmPoints.SelectedItems != null &&
                dataGrid_SelectedAlarmPoints.SelectedItems.Count > 0)
            {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        private void RemoveCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            List<AlarmPoint> selectedAlarmPoints = new List<AlarmPoint>();
            // The selection is copied first because removing items from the bound collection
            // changes the grid's SelectedItems, which would break a loop running over it.
            selectedAlarmPoints.AddRange(dataGrid_SelectedAlarmPoints.SelectedItems.Cast<AlarmPoint>());
            
            foreach (AlarmPoint alarmPointViewModel in selectedAlarmPoints)
            {
                SelectedAlarmPoints.Remove(alarmPointViewModel);
            }
        }

        private void OKButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // DialogResult becomes true only through this button.
            DialogResult = true;
            Close();
        }
	}
}
