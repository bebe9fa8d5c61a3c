/*
 * Hosts the property editor for one alarm point as a window with a General tab and a Metadata tab,
 * each given the same alarm point and read-only flag. Pressing OK asks every tab that implements
 * IUpdateSource to write its edits back, in tab order, and then closes with DialogResult true.
 */
using System.Windows;
using System.Windows.Controls;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.AlarmServer.DataModel.Resources;
using RALROVO.Controls.Wpf;

namespace RALROVO.AlarmServer.DataModel
{
    /// <summary>
	/// Interaction logic for AlarmPointPropertiesDialog.xaml
	/// </summary>
    public partial class AlarmPointPropertiesDialog : IconlessWindow
    {
        public AlarmPoint AlarmPoint
        {
            get
            {
                return m_AlarmPoint;
            }
            private set
            {
                m_AlarmPoint = value;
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
        /// The single-argument form opens the dialog in editable mode.
        /// </summary>
        public AlarmPointPropertiesDialog(AlarmPoint alarmPoint) : this(alarmPoint, false)
        {
        }

        public AlarmPointPropertiesDialog(AlarmPoint alarmPoint, bool isReadOnly)
        {
            InitializeComponent();

            AlarmPoint = alarmPoint;
            IsReadOnly = isReadOnly;
            
            InitializeTabs();
        }

        private void InitializeTabs()
        {
            // The title reads as the localized caption, " | ", and the point's name; AlarmPoint is
            // already set when the constructor calls this.
            Title = RALROVO.AlarmServer.DataModel.Resources.AlarmPointPropertiesDialog.AlarmPointProperties + " | " + AlarmPoint.Name;

            TabItem tabItemGeneral = new TabItem();
            tabItemGeneral.Header = RALROVO.AlarmServer.DataModel.Resources.AlarmPointPropertiesDialog.General;
            tabItemGeneral.Content = new AlarmPointGeneralTabContent(AlarmPoint, IsReadOnly);
            tabControl.Items.Add(tabItemGeneral);

            TabItem tabItemMetadata = new TabItem();
            tabItemMetadata.Header = RALROVO.AlarmServer.DataModel.Resources.AlarmPointPropertiesDialog.Metadata;
            tabItemMetadata.Content = new AlarmPointMetadataTabContent(AlarmPoint, IsReadOnly);
            tabControl.Items.Add(tabItemMetadata);
        }

        private void OKButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Tabs are updated in the order they were added, General before Metadata; an exception
            // from UpdateSource leaves DialogResult unset and skips Close.
            foreach (TabItem tabItem in tabControl.Items)
            {
                if (tabItem.Content is IUpdateSource)
                {
                    ((IUpdateSource)tabItem.Content).UpdateSource();
                }
            }
            DialogResult = true;
            Close();
        }

        private bool m_IsReadOnly = false;
		private AlarmPoint m_AlarmPoint = null;
	}
}
