/*
 * Captures and restores the whole alarm server browser view for one server connection. The
 * snapshot holds path cut level, layout, splitter heights and alarm point grid settings, plus
 * nested settings objects for the configuration, history and actual-alarms parts. The capturing
 * constructor reads a live browser, WriteTo and ReadFrom store everything as attributes plus child
 * objects, and Update pushes the stored values back into a browser. ConfigurationForUri records
 * which server the snapshot belongs to, and its string form is the lookup key in
 * AlarmServerBrowserSettingsForConnections.
 */
using RALROVO.AlarmServer.DataModel.Settings;
using RALROVO.AlarmServer.DataModel.View;
using System.Windows;
using RALROVO.Controls.Wpf.DataGridExtensions;
using RALROVO.Controls.Wpf;
using System;
using RALROVO.Core.Persistence.Serialization;
using RALROVO.Core.Persistence.Xml;
using System.IO.IsolatedStorage;

namespace RALROVO.AlarmServer.DataModel.Settings
{
    public class AlarmServerBrowserSettings: IRalrovoSerializable
    {
        public static readonly Guid SerializationTypeGuid = new Guid("FBBCA8F1-D0AD-4125-B539-74CBC35ECA39");

        public const string XML_NAMESPACE = "http://dev.jalmedor.eu/SCADA";

        public const string XML_NODE_alarmPointsDataGridSettings = "alarmPointsDataGridSettings";
        public const string XML_NODE_alarmServerBrowserSettings = "alarmServerBrowserSettings";
        
        public const string XML_ATTRIBUTE_pathCutLevel = "pathCutLevel";
        public const string XML_ATTRIBUTE_layout = "layout";
        public const string XML_ATTRIBUTE_splitterTopHeight = "splitterTopHeight";
        public const string XML_ATTRIBUTE_splitterBottomHeight = "splitterBottomHeight";
        public const string XML_ATTRIBUTE_configurationForUri = "configurationForUri";


        private int m_PathCutLevel;
        public int PathCutLevel
        {
            get { return m_PathCutLevel; }
            private set { m_PathCutLevel = value; }
        }

        private Layout m_Layout;
        public Layout Layout
        {
            get { return m_Layout; }
            private set { m_Layout = value; }
        }

        private GridLength m_SplitterTopHeight;
        public GridLength SplitterTopHeight
        {
            get { return m_SplitterTopHeight; }
            private set { m_SplitterTopHeight = value; }
        }

        private GridLength m_SplitterBottomHeight;
        public GridLength SplitterBottomHeight
        {
            get { return m_SplitterBottomHeight; }
            private set { m_SplitterBottomHeight = value; }
        }

        private AlarmServerConfigurationSettings m_AlarmServerConfigurationSettings;
        public AlarmServerConfigurationSettings AlarmServerConfigurationSettings
        {
            get { return m_AlarmServerConfigurationSettings; }
            private set { m_AlarmServerConfigurationSettings = value; }
        }

        private HistorySettings m_HistorySettings;
        public HistorySettings HistorySettings
        {
            get { return m_HistorySettings; }
            private set { m_HistorySettings = value; }
        }

        private ActualAlarmsSettings m_ActualAlarmsSettings;
        public ActualAlarmsSettings ActualAlarmsSettings
        {
            get { return m_ActualAlarmsSettings; }
            private set { m_ActualAlarmsSettings = value; }
        }

        private DataGridSettings m_AlarmPointsDataGridSettings;
        public DataGridSettings AlarmPointsDataGridSettings
        {
            get { return m_AlarmPointsDataGridSettings; }
            private set { m_AlarmPointsDataGridSettings = value; }
        }

        /// <summary>
        /// Identifies the server whose configuration this snapshot describes. Its ToString form is
        /// the key used to find these settings again.
        /// </summary>
        private Uri m_ConfigurationForUri;
        public Uri ConfigurationForUri
        {
            get { return m_ConfigurationForUri; }
            private set { m_ConfigurationForUri = value; }
        }


        public AlarmServerBrowserSettings() { }

        /// <summary>
        /// Requires AlarmServerConfiguration and its AlarmServerIdentity to be set. The identity's
        /// Uri must be a valid absolute URI string, or the Uri constructor throws.
        /// </summary>
        public AlarmServerBrowserSettings(DataModel.View.AlarmServerBrowser alarmServerBrowser)
        {
            PathCutLevel = alarmServerBrowser.PathCutLevel;
            Layout = alarmServerBrowser.Layout;
            SplitterTopHeight = alarmServerBrowser.SplitterTopHeight;
            SplitterBottomHeight = alarmServerBrowser.SplitterBottomHeight;
            ConfigurationForUri = new Uri(alarmServerBrowser.AlarmServerConfiguration.AlarmServerIdentity.Uri);
            AlarmServerConfigurationSettings = new AlarmServerConfigurationSettings(alarmServerBrowser.AlarmServerConfiguration);
            HistorySettings = new HistorySettings(alarmServerBrowser.History);
            ActualAlarmsSettings = new ActualAlarmsSettings(alarmServerBrowser.ActualAlarms);
            // SaveSettings returns a general settings object that is cast here. Update later hands
            // it back through DataGridExtension.LoadSettings.
            AlarmPointsDataGridSettings = (DataGridSettings)(DataGridExtension.SaveSettings(alarmServerBrowser.dgAlarmPoints));
        }

        /// <summary>
        /// Applies simple values first, then lets each nested settings object update its own part,
        /// then the grid, then the two selection flags. The nested objects are dereferenced without
        /// null checks, so they must be present. ConfigurationForUri is not applied to the browser;
        /// it serves only as the lookup key.
        /// </summary>
        public void Update(DataModel.View.AlarmServerBrowser alarmServerBrowser)
        {
            
            alarmServerBrowser.PathCutLevel = PathCutLevel;
            alarmServerBrowser.Layout = Layout;
            alarmServerBrowser.SplitterTopHeight = SplitterTopHeight;
            alarmServerBrowser.SplitterBottomHeight = SplitterBottomHeight;
            AlarmServerConfigurationSettings.Update(alarmServerBrowser.AlarmServerConfiguration);
            HistorySettings.Update(alarmServerBrowser.History);
            ActualAlarmsSettings.Update(alarmServerBrowser.ActualAlarms);
            DataGridExtension.LoadSettings(alarmServerBrowser.dgAlarmPoints, AlarmPointsDataGridSettings);
            //reset control states
            alarmServerBrowser.ActualAlarms.IsSelected = false;
            alarmServerBrowser.History.IsSelected = false;
            // Both flags are now false, and each is raised only for a part whose stored flag is
            // true, History before ActualAlarms. ActualAlarmsSettings.Update had already set the
            // ActualAlarms flag, so that flag passes through false before ending at its stored
            // value.
            if(HistorySettings.IsSelected)
            {
                alarmServerBrowser.History.IsSelected = true;
            }
            if (ActualAlarmsSettings.IsSelected)
            {
                alarmServerBrowser.ActualAlarms.IsSelected = true;
            }
        }


        #region IRalrovoSerializable
        public string DefaultName
        {
            get { return XML_NODE_alarmServerBrowserSettings; }
        }

        public void ReadFrom(IReader reader)
        {
            // Missing attributes fall back to path cut level 0, Layout.Default and Auto splitter
            // heights. The layout text must name a Layout member, or Enum.Parse throws.
            PathCutLevel = reader.ReadValueAsAttribute<int>(XML_NAMESPACE, XML_ATTRIBUTE_pathCutLevel, 0);
            Layout = (Layout)(Enum.Parse(typeof(Layout), reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_layout, Layout.Default.ToString())));
            // Heights are stored as text and parsed back with GridLengthConverter, so pixel, star
            // and Auto heights all survive a round trip; a star height of 2, for example, is
            // written as "2*" and read back as the same star length.
            SplitterTopHeight = (GridLength)(new GridLengthConverter().ConvertFromInvariantString(reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_splitterTopHeight, GridLength.Auto.ToString())));
            SplitterBottomHeight = (GridLength)(new GridLengthConverter().ConvertFromInvariantString(reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_splitterBottomHeight, GridLength.Auto.ToString())));
            ConfigurationForUri = new Uri(reader.ReadValueAsAttribute<string>(XML_NAMESPACE, XML_ATTRIBUTE_configurationForUri, string.Empty));

            // These child element names must match the ones WriteTo uses. The three nested ones
            // are literal strings rather than constants.
            AlarmServerConfigurationSettings = reader.ReadObject<AlarmServerConfigurationSettings>(XML_NAMESPACE, "alarmServerConfigurationSettings");
            HistorySettings = reader.ReadObject<HistorySettings>(XML_NAMESPACE, "historySettings");
            ActualAlarmsSettings = reader.ReadObject<ActualAlarmsSettings>(XML_NAMESPACE, "actualAlarmsSettings");
            AlarmPointsDataGridSettings = reader.ReadObject<DataGridSettings>(XML_NAMESPACE, XML_NODE_alarmPointsDataGridSettings);
        }

        public Guid TypeId
        {
            get { return SerializationTypeGuid; }
        }

        public void WriteTo(IWriter writer)
        {
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_pathCutLevel, PathCutLevel);
            // Layout is stored by member name and turned back with Enum.Parse, so renaming a
            // Layout member breaks reading files that hold the old name.
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_layout, Layout.ToString());
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_splitterTopHeight, SplitterTopHeight.ToString());
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_splitterBottomHeight, SplitterBottomHeight.ToString());
            // Uri.ToString gives the canonical form, the same string the per-connection dictionary
            // uses as its key.
            writer.WriteValueAsAttribute(XML_NAMESPACE, XML_ATTRIBUTE_configurationForUri, ConfigurationForUri.ToString());
          
            writer.WriteObject(XML_NAMESPACE, "alarmServerConfigurationSettings", AlarmServerConfigurationSettings);
            writer.WriteObject(XML_NAMESPACE, "historySettings", HistorySettings);
            writer.WriteObject(XML_NAMESPACE, "actualAlarmsSettings", ActualAlarmsSettings);
           
            writer.WriteObject(XML_NAMESPACE, XML_NODE_alarmPointsDataGridSettings, AlarmPointsDataGridSettings);
        }

        #endregion
    }
}
