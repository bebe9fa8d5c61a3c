/*
 * Keeps the editor's document: the domain server configuration, the alarm server configuration,
 * the history and the updater they share, and the name of the file they are saved to.
 * SetAlarmServerEditorConfiguration turns a loaded editor configuration into these data models and
 * activates every point. GetAlarmServerEditorConfiguration does the reverse for saving. Load
 * replaces the models only when the file yields a configuration.
 */
using RALROVO.AlarmServer.DataModel.Core;
using RALROVO.Core.Access.Server;
using RALROVO.DataModel;

namespace RALROVO.AlarmServer.DataModel.Data
{
    public class AlarmServerEditor : DataModelBase
    {
        #region Fields

        private string m_FileName = string.Empty;

        private AlarmServerConfiguration m_AlarmServerConfiguration = null;
        private DomainServerConfiguration m_DomainServerConfiguration = null;
        private History m_History = null;

        private AlarmPointsUpdater m_AlarmPointsRecordUpdater;

        #endregion Fields

        #region Public properties

        public string FileName
        {
            get { return m_FileName; }
            private set { m_FileName = value; }
        }

        public AlarmServerConfiguration AlarmServerConfiguration
        {
            get { return m_AlarmServerConfiguration; }
            set { m_AlarmServerConfiguration = value; }
        }

        public DomainServerConfiguration DomainServerConfiguration
        {
            get { return m_DomainServerConfiguration; }
            set { m_DomainServerConfiguration = value; }
        }

        public History History
        {
            get { return m_History; }
            set { m_History = value; }
        }

        public AlarmPointsUpdater AlarmPointsRecordUpdater
        {
            get { return m_AlarmPointsRecordUpdater; }
            set { m_AlarmPointsRecordUpdater = value; }
        }
        #endregion Public properties

        #region Constructors

        public AlarmServerEditor()
            : this(null)
        {
        }

        /// <summary>
        /// A null configuration leaves every model null.
        /// </summary>
        public AlarmServerEditor(AlarmServerEditorConfiguration alarmServerEditorConfiguration)
        {
            SetAlarmServerEditorConfiguration(alarmServerEditorConfiguration);
        }

        /// <summary>
        /// A null argument changes nothing. When the input has no domain server configuration, the
        /// previous DomainServerConfiguration is kept rather than cleared.
        /// </summary>
        public void SetAlarmServerEditorConfiguration(AlarmServerEditorConfiguration alarmServerEditorConfiguration)
        {
            if (alarmServerEditorConfiguration != null)
            {
                if (alarmServerEditorConfiguration.DomainServerConfiguration != null)
                {
                    DomainServerConfiguration = new DomainServerConfiguration(alarmServerEditorConfiguration.DomainServerConfiguration);
                }
                
                // The updater is created first because both the configuration and History are
                // built on it. A configuration that was never downloaded has no alarm server
                // identity: it opens as New leaves one, with no updater and no History.
                ServerIdentity alarmServerIdentity = alarmServerEditorConfiguration.AlarmServerConfiguration.AlarmServerIdentity;
                AlarmPointsRecordUpdater = alarmServerIdentity != null ? new AlarmPointsUpdater(alarmServerIdentity) : null;

                // The updater, possibly null, is passed in so each loaded alarm point is built
                // with it.
                AlarmServerConfiguration = new AlarmServerConfiguration(alarmServerEditorConfiguration.AlarmServerConfiguration, AlarmPointsRecordUpdater);
                History = AlarmPointsRecordUpdater != null ? new History(AlarmServerConfiguration, AlarmPointsRecordUpdater) : null;

                // Points are activated only after the whole configuration, points and trees, has
                // been built.
                foreach (AlarmPoint ap in AlarmServerConfiguration.AlarmPoints)
                {
                    (ap as AlarmPoint).Activate();
                }
            }
        }
        #endregion Constructors

        #region Public methods
        /// <summary>
        /// Parts that are null on the editor stay null in the result.
        /// </summary>
        public AlarmServerEditorConfiguration GetAlarmServerEditorConfiguration()
        {
            AlarmServerEditorConfiguration alarmServerEditorConfiguration = new AlarmServerEditorConfiguration();

            if (DomainServerConfiguration != null)
            {
                alarmServerEditorConfiguration.DomainServerConfiguration = DomainServerConfiguration.GetDomainServerConfiguration();
            }
            else
            {
                alarmServerEditorConfiguration.DomainServerConfiguration = null;
            }
            if (AlarmServerConfiguration != null)
            {
                alarmServerEditorConfiguration.AlarmServerConfiguration = AlarmServerConfiguration.GetAlarmServerConfiguration();
            }
            else
            {
                alarmServerEditorConfiguration.AlarmServerConfiguration = null;
            }

            return alarmServerEditorConfiguration;
        }

        /// <summary>
        /// A file that yields no configuration leaves FileName and the current models unchanged.
        /// </summary>
        public void Load(string fileName)
        {
            AlarmServerEditorConfiguration alarmServerEditorConfiguration = AlarmServerEditorConfiguration.Load(fileName);
            if (alarmServerEditorConfiguration != null)
            {
                FileName = fileName;
                SetAlarmServerEditorConfiguration(alarmServerEditorConfiguration);
            }
        }

        /// <summary>
        /// Writes to the last loaded or saved file name, which starts as an empty string.
        /// </summary>
        public void Save()
        {
            Save(FileName);
        }

        public void Save(string fileName)
        {
            // The name is recorded before writing, so it is set even if the write throws.
            FileName = fileName;
            AlarmServerEditorConfiguration.Save(fileName, GetAlarmServerEditorConfiguration());
        }
        #endregion Public methods
    }
}
