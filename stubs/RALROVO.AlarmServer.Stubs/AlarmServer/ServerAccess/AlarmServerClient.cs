// Stand-in for the alarm server's client library (RALROVO.AlarmServer.ServerAccess), a host library that is not rebuilt.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RALROVO.AlarmServer.Messaging;
using RALROVO.AlarmServer.Shared;
using RALROVO.AlarmServer.Shared.Configuration;
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.Core.Access.Client;
using RALROVO.Core.Access.Tree;
using RALROVO.Core.Collections.Tree;
using RALROVO.Core.Persistence.Storage;
using RALROVO.Core.RemoteAccess;

namespace RALROVO.AlarmServer.ServerAccess
{
    /// <summary>
    /// A client of an alarm server. The stand-in does the server's work itself, on the server's folder
    /// (StandInServers), under the folder's lock, so every program that uses the same address shares one server:
    /// its configuration (configuration.xml), every record it applied (records.xml), its message log
    /// (messages/*.log) and the data its clients keep (data/). Each client gets, from GetChangedStates, the
    /// records applied since it last asked. Asynchronous calls run on the thread pool and end with their completed
    /// event raised there.
    /// </summary>
    public class AlarmServerClient : GenericServerClient
    {
        private const string CONFIGURATION_FILE = "configuration.xml";
        private const string RECORDS_FILE = "records.xml";
        private const string MESSAGES_FOLDER = "messages";
        private const string ROOT_configuration = "serverConfiguration";
        private const string ROOT_records = "alarmRecords";

        /// <summary>
        /// How many records of the log this client has got, or -1 before its first GetChangedStates.
        /// </summary>
        private int m_RecordsSeen = -1;
        private long m_RecordsFileLength;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="endpointConfigurationName">the endpoint configuration of the real client; the stand-in needs none</param>
        /// <param name="remoteAddress">the server's address, which names its folder</param>
        /// <param name="open">whether the real client opens its channel at once; the stand-in has none to open</param>
        public AlarmServerClient(string endpointConfigurationName, Uri remoteAddress, bool open)
            : base(remoteAddress)
        {
        }

        /// <summary>
        /// Ends GetHistoryOnPathAsync.
        /// </summary>
        public event EventHandler<CompleteGetChangedItemsCompletedEventArgs<AlarmRecord>> GetHistoryOnPathCompleted;

        /// <summary>
        /// Ends GetHistoryOfAlarmPointAsync.
        /// </summary>
        public event EventHandler<CompleteGetChangedItemsCompletedEventArgs<AlarmRecord>> GetHistoryOfAlarmPointCompleted;

        /// <summary>
        /// Ends DownloadConfigurationAsync.
        /// </summary>
        public event EventHandler<ConfigurationDownloadCompletedEventArgs> ConfigurationDownloadCompleted;

        /// <summary>
        /// Ends UploadConfigurationAsync.
        /// </summary>
        public event EventHandler<DataTransferCompletedEventArgs> ConfigurationUploadCompleted;

        /// <summary>
        /// Ends UploadClientDataAsync.
        /// </summary>
        public event EventHandler<DataTransferCompletedEventArgs> ClientDataUploadCompleted;

        /// <summary>
        /// Ends DownloadClientDataAsync.
        /// </summary>
        public event EventHandler<ClientDataDownloadCompletedEventArgs> ClientDataDownloadCompleted;

        private string ConfigurationFile
        {
            get { return Path.Combine(ServerFolder, CONFIGURATION_FILE); }
        }

        private string RecordsFile
        {
            get { return Path.Combine(ServerFolder, RECORDS_FILE); }
        }

        /// <summary>
        /// Applies a record to its alarm point's current record and keeps the result in the point's history and
        /// the message log, stamped with the server's time and the client's user. A record that acknowledges or
        /// resets changes the current state (acknowledged, memory cleared; a state with neither Active nor Memory
        /// left becomes Ok) at the server's time; any other record reports a new state, None meaning Ok.
        /// </summary>
        /// <exception cref="ArgumentException">the server has no alarm point with the record's id</exception>
        public void SetAlarmChange(AlarmRecord alarmRecord)
        {
            using (StandInServers.Lock(ServerFolder))
            {
                AlarmRecordLog log = LoadLog();
                AlarmRecord current = GetCurrentRecords(LoadConfiguration(), log).FirstOrDefault(record => record.Id == alarmRecord.Id);
                if (current == null)
                {
                    throw new ArgumentException(string.Format("The alarm server has no alarm point with the id {0}.", alarmRecord.Id));
                }
                AlarmRecord applied = Apply(current, alarmRecord);
                log.Records.Add(applied);
                StandInServers.Write(RecordsFile, ROOT_records, log);
                MessageLog.Write(Path.Combine(ServerFolder, MESSAGES_FOLDER), new Message(applied.ServerReceptionTime, applied.Id,
                    string.Format("{0} ({1}, {2}, by {3})", applied.LogLine, applied.GenericState, alarmRecord.Command, applied.User).Trim()));
            }
        }

        /// <summary>
        /// Sets metadata items on every alarm point at a place in an alarm tree.
        /// </summary>
        /// <exception cref="ArgumentException">the server has no such tree or path</exception>
        public void SetMetadata(PathDefinition pathDefinition, MetadataItem[] metadataItems)
        {
            using (StandInServers.Lock(ServerFolder))
            {
                ServerConfiguration configuration = LoadConfiguration();
                ISet<string> alarmPointIds = GetAlarmPointIds(configuration, pathDefinition);
                foreach (Shared.Definition.AlarmPoint alarmPoint in configuration.AlarmPoints.GetAllAlarmPoints().Where(point => alarmPointIds.Contains(point.Id)))
                {
                    foreach (MetadataItem item in metadataItems)
                    {
                        alarmPoint.Metadata.Set(item.Clone());
                    }
                }
                StandInServers.Write(ConfigurationFile, ROOT_configuration, configuration);
            }
        }

        /// <summary>
        /// The records applied since this client last asked; on its first call, the current record of every
        /// alarm point.
        /// </summary>
        public IList<AlarmRecord> GetChangedStates(AdditionalParameter[] additionalParameters)
        {
            // The log only grows, so a log of the same length holds nothing new.
            FileInfo recordsFile = new FileInfo(RecordsFile);
            if (m_RecordsSeen >= 0 && (recordsFile.Exists ? recordsFile.Length : 0) == m_RecordsFileLength)
            {
                return new AlarmRecord[0];
            }
            using (StandInServers.Lock(ServerFolder))
            {
                AlarmRecordLog log = LoadLog();
                IList<AlarmRecord> changed = (m_RecordsSeen < 0) ? GetCurrentRecords(LoadConfiguration(), log) : log.Records.Skip(m_RecordsSeen).ToList();
                m_RecordsSeen = log.Records.Count;
                recordsFile.Refresh();
                m_RecordsFileLength = recordsFile.Exists ? recordsFile.Length : 0;
                return changed;
            }
        }

        /// <summary>
        /// Starts reading the records of the alarm points at a place in an alarm tree between two times;
        /// GetHistoryOnPathCompleted gives them.
        /// </summary>
        public void GetHistoryOnPathAsync(TreeHistoryDefinition treeHistoryDefinition)
        {
            StartTransfer(null, NoCancel, () => ReadHistory(configuration => GetAlarmPointIds(configuration, treeHistoryDefinition.PathDefinition),
                treeHistoryDefinition.From, treeHistoryDefinition.To), null)
                .ContinueWith(ended => GetHistoryOnPathCompleted?.Invoke(this, new CompleteGetChangedItemsCompletedEventArgs<AlarmRecord>(ResultOf(ended), ErrorOf(ended), ended.IsCanceled, null)));
        }

        /// <summary>
        /// Starts reading the records of one alarm point between two times; GetHistoryOfAlarmPointCompleted gives them.
        /// </summary>
        public void GetHistoryOfAlarmPointAsync(AlarmPointHistoryDefinition alarmPointHistoryDefinition)
        {
            StartTransfer(null, NoCancel, () => ReadHistory(configuration => new HashSet<string>() { alarmPointHistoryDefinition.AlarmPointId },
                alarmPointHistoryDefinition.From, alarmPointHistoryDefinition.To), null)
                .ContinueWith(ended => GetHistoryOfAlarmPointCompleted?.Invoke(this, new CompleteGetChangedItemsCompletedEventArgs<AlarmRecord>(ResultOf(ended), ErrorOf(ended), ended.IsCanceled, null)));
        }

        /// <summary>
        /// Starts downloading the server's configuration, each alarm point with its current record;
        /// ConfigurationDownloadCompleted gives it. A server that was never configured has an empty configuration.
        /// </summary>
        /// <param name="progress">reports progress and asks for a cancel</param>
        /// <param name="userState">handed to the completed event</param>
        public void DownloadConfigurationAsync(DataTransferProgressAndCancellationDelegate progress, object userState)
        {
            StartTransfer(userState, CancelAsker(progress), ReadConfiguration, null)
                .ContinueWith(ended => ConfigurationDownloadCompleted?.Invoke(this, new ConfigurationDownloadCompletedEventArgs(ResultOf(ended), ErrorOf(ended), ended.IsCanceled, userState)));
        }

        /// <summary>
        /// Starts uploading a configuration that replaces the server's; ConfigurationUploadCompleted ends it.
        /// The records the server applied stay.
        /// </summary>
        /// <param name="configuration">the new configuration</param>
        /// <param name="progress">reports progress and asks for a cancel</param>
        /// <param name="userState">handed to the completed event</param>
        public void UploadConfigurationAsync(ServerConfiguration configuration, DataTransferProgressAndCancellationDelegate progress, object userState)
        {
            StartTransfer(userState, CancelAsker(progress), () => configuration, uploaded =>
            {
                using (StandInServers.Lock(ServerFolder))
                {
                    StandInServers.Write(ConfigurationFile, ROOT_configuration, uploaded);
                }
            }).ContinueWith(ended => ConfigurationUploadCompleted?.Invoke(this, new DataTransferCompletedEventArgs(ErrorOf(ended), ended.IsCanceled, userState)));
        }

        /// <summary>
        /// Starts uploading data that the server keeps under an id for its clients; ClientDataUploadCompleted
        /// ends it.
        /// </summary>
        /// <param name="id">the data's id</param>
        /// <param name="metadata">what the client states about the data</param>
        /// <param name="writeToStream">writes the data, given userState</param>
        /// <param name="progress">reports progress and asks for a cancel</param>
        /// <param name="compression">how the real client compresses the transfer; nothing the server keeps changes</param>
        /// <param name="userState">handed to writeToStream and the completed event</param>
        public void UploadClientDataAsync(DataId id, MetadataClientPart metadata, AsyncWriteToStreamDelegate writeToStream,
            DataTransferProgressAndCancellationDelegate progress, TransferCompression compression, object userState)
        {
            StartTransfer(userState, CancelAsker(progress), () =>
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    writeToStream(stream, userState);
                    return stream.ToArray();
                }
            }, data => StoreData(id, new Metadata(metadata), data))
                .ContinueWith(ended => ClientDataUploadCompleted?.Invoke(this, new DataTransferCompletedEventArgs(ErrorOf(ended), ended.IsCanceled, userState)));
        }

        /// <summary>
        /// Starts downloading the data the server keeps under an id; ClientDataDownloadCompleted gives what
        /// readFromStream made of it, or a KeyNotFoundException when the server keeps nothing under the id.
        /// </summary>
        /// <param name="id">the data's id</param>
        /// <param name="readFromStream">reads the data, given userState</param>
        /// <param name="progress">reports progress and asks for a cancel</param>
        /// <param name="compression">how the real client compresses the transfer; nothing the server keeps changes</param>
        /// <param name="userState">handed to readFromStream and the completed event</param>
        public void DownloadClientDataAsync(DataId id, AsyncReadFromStreamDelegate readFromStream,
            DataTransferProgressAndCancellationDelegate progress, TransferCompression compression, object userState)
        {
            StartTransfer(userState, CancelAsker(progress), () =>
            {
                Metadata metadata;
                using (MemoryStream stream = new MemoryStream(LoadData(id, out metadata)))
                {
                    return readFromStream(stream, userState);
                }
            }, null).ContinueWith(ended => ClientDataDownloadCompleted?.Invoke(this, new ClientDataDownloadCompletedEventArgs(ResultOf(ended), ErrorOf(ended), ended.IsCanceled, userState)));
        }

        /// <summary>
        /// The record that results from applying a change to a point's current record. It is kept as the
        /// point's state, so it carries no command; the message log names the command.
        /// </summary>
        private AlarmRecord Apply(AlarmRecord current, AlarmRecord change)
        {
            DateTime now = DateTime.UtcNow;
            AlarmRecord applied = new AlarmRecord(change.Id, change.ClientChangeTime, now, change.GenericState, AlarmCommand.None, change.RecordFlags,
                change.Importance, change.Kind, change.ChangeMethod, (Credentials != null) ? Credentials.Name : change.User, change.SubmitterInstanceId,
                change.SubmitterInstanceName, change.SubmitterTypeId, change.ApplicationState, change.ApplicationTag, change.LogLine);
            if ((change.Command & (AlarmCommand.Acknowledge | AlarmCommand.Reset)) != AlarmCommand.None)
            {
                State state = current.GenericState;
                if ((change.Command & AlarmCommand.Acknowledge) != AlarmCommand.None)
                {
                    state |= State.Acknowledged;
                }
                if ((change.Command & AlarmCommand.Reset) != AlarmCommand.None)
                {
                    state &= ~State.Memory;
                }
                applied.GenericState = ((state & (State.Active | State.Memory)) == State.None) ? State.Ok : state;
                applied.ClientChangeTime = now;
            }
            else
            {
                applied.GenericState = (change.GenericState == State.None) ? State.Ok : change.GenericState;
            }
            return applied;
        }

        /// <summary>
        /// The server's configuration with each alarm point's current record.
        /// </summary>
        private ServerConfiguration ReadConfiguration()
        {
            using (StandInServers.Lock(ServerFolder))
            {
                ServerConfiguration configuration = LoadConfiguration();
                Dictionary<string, AlarmRecord> current = GetCurrentRecords(configuration, LoadLog()).ToDictionary(record => record.Id);
                foreach (Shared.Definition.AlarmPoint alarmPoint in configuration.AlarmPoints.GetAllAlarmPoints())
                {
                    alarmPoint.CurrentRecord = current[alarmPoint.Id];
                }
                return configuration;
            }
        }

        /// <summary>
        /// The records of the given alarm points whose change time lies between two times (both included).
        /// </summary>
        private AlarmRecord[] ReadHistory(Func<ServerConfiguration, ISet<string>> getAlarmPointIds, DateTime from, DateTime to)
        {
            using (StandInServers.Lock(ServerFolder))
            {
                ISet<string> alarmPointIds = getAlarmPointIds(LoadConfiguration());
                return LoadLog().Records.Where(record => alarmPointIds.Contains(record.Id) && record.ClientChangeTime >= from && record.ClientChangeTime <= to).ToArray();
            }
        }

        private ServerConfiguration LoadConfiguration()
        {
            return StandInServers.Read<ServerConfiguration>(ConfigurationFile, ROOT_configuration) ?? new ServerConfiguration();
        }

        private AlarmRecordLog LoadLog()
        {
            return StandInServers.Read<AlarmRecordLog>(RecordsFile, ROOT_records) ?? new AlarmRecordLog();
        }

        /// <summary>
        /// The current record of every alarm point of the configuration, in its order: the last one applied, else
        /// the one it was configured with.
        /// </summary>
        private static List<AlarmRecord> GetCurrentRecords(ServerConfiguration configuration, AlarmRecordLog log)
        {
            Dictionary<string, AlarmRecord> lastApplied = new Dictionary<string, AlarmRecord>();
            foreach (AlarmRecord record in log.Records)
            {
                lastApplied[record.Id] = record;
            }
            List<AlarmRecord> current = new List<AlarmRecord>();
            foreach (Shared.Definition.AlarmPoint alarmPoint in configuration.AlarmPoints.GetAllAlarmPoints())
            {
                AlarmRecord record;
                current.Add(lastApplied.TryGetValue(alarmPoint.Id, out record) ? record : alarmPoint.CurrentRecord);
            }
            return current;
        }

        /// <summary>
        /// The ids of the alarm points at a place in an alarm tree and below it.
        /// </summary>
        /// <exception cref="ArgumentException">the configuration has no such tree or path</exception>
        private static ISet<string> GetAlarmPointIds(ServerConfiguration configuration, PathDefinition pathDefinition)
        {
            PermissionItemTree<AlarmPointTreeItem> tree = configuration.AlarmTrees.Items.FirstOrDefault(item => item.Id == pathDefinition.TreeId);
            if (tree == null)
            {
                throw new ArgumentException(string.Format("The alarm server has no alarm tree with the id {0}.", pathDefinition.TreeId));
            }
            IList<TreeNode<AlarmPointTreeItem>> nodes = tree.RootNodes;
            foreach (string folderName in (pathDefinition.Path ?? string.Empty).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                TreeNode<AlarmPointTreeItem> folder = nodes.FirstOrDefault(node => node.Item.IsFolder && node.Item.Path == folderName);
                if (folder == null)
                {
                    throw new ArgumentException(string.Format("The alarm tree {0} has no folder {1}.", pathDefinition.TreeId, pathDefinition.Path));
                }
                nodes = folder.SubNodes;
            }
            HashSet<string> alarmPointIds = new HashSet<string>();
            AddAlarmPointIds(nodes, alarmPointIds);
            return alarmPointIds;
        }

        private static void AddAlarmPointIds(IEnumerable<TreeNode<AlarmPointTreeItem>> nodes, ISet<string> alarmPointIds)
        {
            foreach (TreeNode<AlarmPointTreeItem> node in nodes)
            {
                if (node.Item.IsFolder)
                {
                    AddAlarmPointIds(node.SubNodes, alarmPointIds);
                }
                else
                {
                    alarmPointIds.Add(node.Item.AlarmPoint.Id);
                }
            }
        }

        private static bool NoCancel(IAsyncResult operation, double done)
        {
            return false;
        }

        private static Func<IAsyncResult, double, bool> CancelAsker(DataTransferProgressAndCancellationDelegate progress)
        {
            return (operation, done) => progress != null && progress(new DataTransferProgress(done));
        }

        private static T ResultOf<T>(Task<T> ended)
        {
            return (ended.Status == TaskStatus.RanToCompletion) ? ended.Result : default(T);
        }

        private static Exception ErrorOf(Task ended)
        {
            return ended.IsFaulted ? ended.Exception.InnerException : null;
        }
    }
}
