/*
 * Holds the editable alarm server configuration: a collection of alarm points keyed by Id, a root
 * of alarm trees whose items refer to those points, and the two server identities. Update builds
 * this state from the serialized configuration, and GetAlarmServerConfiguration turns it back into
 * that form. Acknowledge, reset and state-change actions become alarm records, which are queued on
 * the shared AlarmPointsUpdater under a lock. Each point added here is watched for property
 * changes: an Id change re-keys the dictionary, and any change schedules a delayed, sorted refresh
 * of the points' default view. The class also serves as the data model context, counting nested
 * transactions and advancing a transaction id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Threading;

using RALROVO.Core.Access.Server;
using RALROVO.Core.Access.Tree;

using RALROVO.Core.Collections.Tree;

using RALROVO.AlarmServer.Shared;
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.AlarmServer.Shared.Definition;
using RALROVO.DataModel;
using RALROVO.DataModel.Collections;
using RALROVO.DataModel.UndoRedo;

using RALROVO.AlarmServer.DataModel.Core;
using RALROVO.Core.UndoRedo;

using AlarmServerConfigurationData = RALROVO.AlarmServer.DataModel.Core.AlarmServerConfiguration;

namespace RALROVO.AlarmServer.DataModel.Data
{
    public class AlarmServerConfiguration : DataModelBase, IDataModelContext
    {
        #region Fields

        private ServerIdentity m_AlarmServerIdentity;

        private ServerIdentity m_DomainServerIdentity;

        private UndoManager m_UndoManager = new UndoManager();

        /// <summary>
        /// Keyed by each point's own Id; FixInvalidKeyValuePairsInAlarmPointsDictionary restores
        /// that match after an Id changes.
        /// </summary>
        private BindableCollectionWithDictionary<string, AlarmPoint> m_AlarmPoints = new BindableCollectionWithDictionary<string, AlarmPoint>();
        /// <summary>
        /// Set only by the constructor and may stay null, in which case the record and metadata
        /// queues used below are not available.
        /// </summary>
        private AlarmPointsUpdater m_AlarmPointsUpdater;
        private AlarmNotifier m_AlarmNotifier;
        private AlarmTreesRoot m_AlarmTrees;

        /// <summary>
        /// Started by an alarm point property change and stopped by its own first tick, so a burst
        /// of changes yields a single view refresh.
        /// </summary>
        DispatcherTimer m_AlarmPointsViewRefreshTimer;

        /// <summary>
        /// Advanced once per change made outside a transaction and once when the outermost
        /// transaction closes.
        /// </summary>
        private long m_TransactionId;
        /// <summary>
        /// Depth of PushTransaction calls still waiting for their matching PopTransaction.
        /// </summary>
        private int m_TransactionStack;

        #endregion Fields

        #region Public properties

        public ServerIdentity AlarmServerIdentity
        {
            get { return m_AlarmServerIdentity; }
            set { m_AlarmServerIdentity = value; }
        }

        public ServerIdentity DomainServerIdentity
        {
            get { return m_DomainServerIdentity; }
            set { m_DomainServerIdentity = value; }
        }

        public BindableCollectionWithDictionary<string, AlarmPoint> AlarmPoints
        {
            get
            {
                return m_AlarmPoints;
            }
        }

        public AlarmTreesRoot AlarmTrees
        {
            get
            {
                return m_AlarmTrees;
            }
        }

        public AlarmPointsUpdater AlarmPointsUpdater
        {
            get
            {
                return m_AlarmPointsUpdater;
            }
        }

        public AlarmNotifier AlarmNotifier
        {
            get { return m_AlarmNotifier; }
        }

        public DispatcherTimer AlarmPointsViewRefreshTimer
        {
            get { return m_AlarmPointsViewRefreshTimer; }
            private set { m_AlarmPointsViewRefreshTimer = value; }
        }
        #endregion Public properties

        #region Constructors
        /// <summary>
        /// Builds an empty configuration with no updater, no points and no trees.
        /// </summary>
        public AlarmServerConfiguration() : this(null, null) { }

        /// <summary>
        /// Order matters: the updater is stored before Update because each loaded point is built
        /// with AlarmPointsUpdater, and the notifier is created last, after points and trees are
        /// loaded.
        /// </summary>
        public AlarmServerConfiguration(AlarmServerConfigurationData alarmServerConfiguration, AlarmPointsUpdater alarmPointsRecordUpdater)
        {
            m_AlarmPointsViewRefreshTimer = new DispatcherTimer();
            m_AlarmPointsViewRefreshTimer.Tick += AlarmPointsViewRefreshTimer_Tick;
            // Five seconds; because the tick stops the timer, all changes arriving within that
            // window share one refresh.
            m_AlarmPointsViewRefreshTimer.Interval = new TimeSpan(0, 0, 0, 5);

            m_AlarmTrees = new AlarmTreesRoot(this);
            m_AlarmTrees.Context = this;

            if (alarmPointsRecordUpdater != null)
            {
                m_AlarmPointsUpdater = alarmPointsRecordUpdater;
            }

            if (alarmServerConfiguration != null)
            {
                Update(alarmServerConfiguration);
            }
            m_AlarmNotifier = new AlarmNotifier(this);
        }

        /// <summary>
        /// On its first run it adds a descending ClientChangeTime sort, so the most recently
        /// changed points come first. It then refreshes the default view of AlarmPoints and stops
        /// until the next change restarts it.
        /// </summary>
        private void AlarmPointsViewRefreshTimer_Tick(object sender, EventArgs e)
        {
            ListCollectionView lcv = (ListCollectionView)CollectionViewSource.GetDefaultView(AlarmPoints);
            if (lcv.SortDescriptions.Count == 0)
            {
                lcv.SortDescriptions.Add(new SortDescription("ClientChangeTime", ListSortDirection.Descending));
            }

            ((ListCollectionView)CollectionViewSource.GetDefaultView(AlarmPoints)).Refresh();
            m_AlarmPointsViewRefreshTimer.Stop();
        }
        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Tears down in order: points are unregistered from the notifier before it is disposed and
        /// before they are removed, then the updater is disposed, and the trees are cleared last.
        /// </summary>
        public void ClearConfiguration()
        {
            if (AlarmNotifier != null)
            {
                Console.WriteLine("Data/AlarmServerConfiguration: UnregisterAlarmPoints()");
                AlarmNotifier.UnregisterAlarmPoints(m_AlarmPoints);
                Console.WriteLine("Data/AlarmServerConfiguration: Dispose()");
                AlarmNotifier.Dispose();
            }
            Console.WriteLine("Data/AlarmServerConfiguration: RemoveAllAlarmPoints()");
            RemoveAllAlarmPoints();
            Console.WriteLine("Data/AlarmServerConfiguration: AlarmPointsUpdater.Dispose()");
            if (AlarmPointsUpdater != null) AlarmPointsUpdater.Dispose();
            Console.WriteLine("Data/AlarmServerConfiguration: ClearAlarmTrees()");
            ClearAlarmTrees();
        }

        private void ClearAlarmTrees()
        {
            m_AlarmTrees.Clear();
        }

        /// <summary>
        /// Clears the collection only, without touching the trees or the points' event
        /// subscriptions as RemoveAllAlarmPoints does.
        /// </summary>
        private void ClearAlarmPoints()
        {
            m_AlarmPoints.Clear();
        }

        /// <summary>
        /// Creates a point with a placeholder record: Unknown state, client change time set to now
        /// and the other time at DateTime.MinValue. Returns null and changes nothing when the id is
        /// already present.
        /// </summary>
        public AlarmPoint AddAlarmPoint(string id, string name)
        {
            if(m_AlarmPoints.ContainsKey(id))
                    return null;

            AlarmRecord unknownRecord = new AlarmRecord(id,
                DateTime.UtcNow, DateTime.MinValue,
                State.Unknown, AlarmCommand.NoOperation, RALROVO.AlarmServer.Shared.Data.RecordFlags.None,
                0.0, RecordKind.Active, string.Empty, string.Empty, string.Empty, string.Empty,
                Guid.Empty, string.Empty, string.Empty, string.Empty);

            var alarmPoint = new AlarmPoint(name, unknownRecord);
            // The subscription lets an Id change re-key the dictionary and lets any change
            // schedule a view refresh.
            alarmPoint.PropertyChanged += alarmPoint_PropertyChanged;

            // Stored under the point's own Id, which the dictionary invariant relies on.
            m_AlarmPoints.Add(alarmPoint.Id, alarmPoint);
            return alarmPoint;
        }

        /// <summary>
        /// Used by Update to wrap a serialized point definition; unlike the public overload, it
        /// makes no duplicate check before adding.
        /// </summary>
        private void AddAlarmPoint(RALROVO.AlarmServer.Shared.Definition.AlarmPoint alarmPoint)
        {
            AlarmPoint alarmPointData = new AlarmPoint(alarmPoint, AlarmPointsUpdater);
            alarmPointData.PropertyChanged += alarmPoint_PropertyChanged;
            m_AlarmPoints.Add(alarmPointData.Id, alarmPointData);
        }

        private void alarmPoint_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Id")
            {
                FixInvalidKeyValuePairsInAlarmPointsDictionary();
            }
            // Starting only when idle keeps the first change's five-second deadline, so later
            // changes don't postpone the refresh.
            if (!m_AlarmPointsViewRefreshTimer.IsEnabled)
            {
                m_AlarmPointsViewRefreshTimer.Start();
            }
        }
        /// <summary>
        /// Finds entries whose key no longer equals the point's Id and re-adds them under the new
        /// Id; a point stored under "P1" whose Id became "P2" is removed from "P1" and added under
        /// "P2". Mismatches are collected first so the dictionary is not changed while it is being
        /// enumerated.
        /// </summary>
        private void FixInvalidKeyValuePairsInAlarmPointsDictionary()
        {
            List<KeyValuePair<string, AlarmPoint>> keyValuePairToreplace = new List<KeyValuePair<string, AlarmPoint>>();

            foreach (KeyValuePair<string, AlarmPoint> keyValuePair in m_AlarmPoints.Dictionary)
            {
                if (keyValuePair.Key != keyValuePair.Value.Id)
                {
                    keyValuePairToreplace.Add(keyValuePair);
                }
            }

            foreach (KeyValuePair<string, AlarmPoint> keyValuePair in keyValuePairToreplace)
            {
                m_AlarmPoints.Remove(keyValuePair.Key);
                m_AlarmPoints.Add(keyValuePair.Value.Id, keyValuePair.Value);
            }
        }

        /// <summary>
        /// Only constructs a folder bound to this configuration; it is not attached to AlarmTrees
        /// or to any parent here.
        /// </summary>
        public AlarmTreeFolder AddAlarmTreeFolder(string name)
        {
            return new AlarmTreeFolder(name, this);
        }

        /// <summary>
        /// Likewise returns a detached tree, which the caller must add to AlarmTrees.
        /// </summary>
        public AlarmTree AddAlarmTree(string id, string name, bool definesRights)
        {
            return new AlarmTree(id, name, definesRights, this);
        }

        /// <summary>
        /// Converts a serialized tree and attaches it under the root; its items are filled only
        /// from points already in AlarmPoints.
        /// </summary>
        private void AddAlarmTree(PermissionItemTree<AlarmPointTreeItem> alarmTree)
        {
            AlarmTree alarmTreeData = new AlarmTree(alarmTree, this);
            m_AlarmTrees.AddChild(alarmTreeData);
        }

        /// <summary>
        /// Works on an array copy of the selection, walked from the end, so removals that alter the
        /// source list don't disturb the loop. Every item must be a DataModelBase or the copy
        /// fails, and null entries are skipped.
        /// </summary>
        public void RemoveItems(IList selectedItems, bool removeAllOccurences)
        {
            DataModelBase[] selectedDataModels = new DataModelBase[selectedItems.Count];
            selectedItems.CopyTo(selectedDataModels, 0);
            for (int i = selectedDataModels.Length - 1; i >= 0; i--)
            {
                if (selectedDataModels[i] != null && selectedDataModels[i] is AlarmPoint)
                {
                    RemoveAlarmPoint(selectedDataModels[i] as AlarmPoint);
                }
                if (selectedDataModels[i] != null && selectedDataModels[i] is TreeDataModel)
                {
                    RemoveTreeDataModel(selectedDataModels[i] as TreeDataModel, removeAllOccurences);
                }
            }
        }

        /// <summary>
        /// Roots and nodes without a parent are left alone. An item is detached and removed from
        /// its point's Owners, and with removeAllOccurences its point is deleted everywhere. A
        /// folder or tree is detached, and then each child is processed the same way.
        /// </summary>
        public void RemoveTreeDataModel(TreeDataModel treeDataModel, bool removeAllOccurences)
        {
            if (!(treeDataModel.IsRoot))
            {
                if (treeDataModel.ParentNode != null)
                {
                    treeDataModel.ParentNode.RemoveChild(treeDataModel);
                    if (treeDataModel is AlarmTreeItem)
                    {
                        AlarmTreeItem alarmTreeItem = treeDataModel as AlarmTreeItem;
                        alarmTreeItem.AlarmPoint.Owners.Remove(alarmTreeItem);
                        if (removeAllOccurences)
                        {
                            RemoveAlarmPoint(alarmTreeItem.AlarmPoint);
                        }
                    }
                    else
                    {
                        // Children are copied first because RemoveChild during the recursion
                        // changes ChildNodes.
                        List<TreeDataModel> childrenToDelete = new List<TreeDataModel>();
                        foreach (TreeDataModel td in (treeDataModel).ChildNodes)
                        {
                            childrenToDelete.Add(td);
                        }
                        foreach (TreeDataModel td in childrenToDelete)
                        {
                            RemoveTreeDataModel(td, removeAllOccurences);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches each tree item that owns the point from its parent, walking Owners from the
        /// end. It then unsubscribes the handler and removes the point by Id, so a removed point no
        /// longer triggers re-keying or refreshes.
        /// </summary>
        public void RemoveAlarmPoint(AlarmPoint alarmPoint)
        {
            for (int i = alarmPoint.Owners.Count - 1; i >= 0; i--)
            {
                if (alarmPoint.Owners[i] is AlarmTreeItem)
                {
                    AlarmTreeItem alarmTreeItem = alarmPoint.Owners[i] as AlarmTreeItem;
                    if (alarmTreeItem.ParentNode != null)
                    {
                        alarmTreeItem.ParentNode.RemoveChild(alarmTreeItem);
                    }
                }
            }
            alarmPoint.PropertyChanged -= alarmPoint_PropertyChanged;
            AlarmPoints.Remove(alarmPoint.Id);
        }

        /// <summary>
        /// Detaches tree items per point as RemoveAlarmPoint does, but leaves the collection intact
        /// during the loop and clears it once at the end.
        /// </summary>
        public void RemoveAllAlarmPoints()
        {
            foreach (AlarmPoint alarmPoint in AlarmPoints)
            {
                for (int i = alarmPoint.Owners.Count - 1; i >= 0; i--)
                {
                    if (alarmPoint.Owners[i] is AlarmTreeItem)
                    {
                        AlarmTreeItem alarmTreeItem = alarmPoint.Owners[i] as AlarmTreeItem;
                        if (alarmTreeItem.ParentNode != null)
                        {
                            alarmTreeItem.ParentNode.RemoveChild(alarmTreeItem);
                        }
                    }
                }
                alarmPoint.PropertyChanged -= alarmPoint_PropertyChanged;
            }
            AlarmPoints.Clear();
        }

        /// <summary>
        /// Replaces identities, points and trees from the serialized configuration. Points are
        /// added before trees because AlarmTree keeps only items whose point Id is already in
        /// AlarmPoints, and points are created with AlarmPointsUpdater, so the updater must be set
        /// beforehand.
        /// </summary>
        public void Update(AlarmServerConfigurationData alarmServerConfiguration)
        {
            m_AlarmServerIdentity = alarmServerConfiguration.AlarmServerIdentity;
            m_DomainServerIdentity = alarmServerConfiguration.DomainServerIdentity;

            ClearAlarmPoints();
            if ((alarmServerConfiguration != null) && (alarmServerConfiguration.AlarmPoints != null))
            {
                foreach (RALROVO.AlarmServer.Shared.Definition.AlarmPoint alarmPoint in alarmServerConfiguration.AlarmPoints.Values)
                {
                    AddAlarmPoint(alarmPoint);
                }
            }

            ClearAlarmTrees();
            if ((alarmServerConfiguration != null) && (alarmServerConfiguration.AlarmTrees != null))
            {
                foreach (PermissionItemTree<AlarmPointTreeItem> alarmTree in alarmServerConfiguration.AlarmTrees)
                {
                    AddAlarmTree(alarmTree);
                }
            }
        }

        public void ActivateAllAlarmPoints()
        {
            foreach (AlarmPoint m in AlarmPoints)
            {
                m.Activate();
            }
        }

        /// <summary>
        /// Needs AlarmPointsUpdater to be set. The add is made under the queue's SyncRoot, so
        /// concurrent callers of this method don't add at the same moment.
        /// </summary>
        private void SetAlarmChange(AlarmRecord alarmRecord)
        {
            lock (((ICollection)AlarmPointsUpdater.SetRecordsQueue).SyncRoot)
            {
                AlarmPointsUpdater.SetRecordsQueue.Add(alarmRecord);
            }
        }

        /// <summary>
        /// Same locking as SetAlarmChange, on the metadata queue.
        /// </summary>
        public void SetMetadata(SetMetadataItemCouple setMetadataItemCouple)
        {
            lock (((ICollection)AlarmPointsUpdater.SetMetadataQueue).SyncRoot)
            {
                AlarmPointsUpdater.SetMetadataQueue.Add(setMetadataItemCouple);
            }
        }

        /// <summary>
        /// Does nothing unless the point's current record says acknowledging makes sense; otherwise
        /// it queues an Acknowledge command with Active state and Active kind.
        /// </summary>
        public void AcknowledgeAlarmPoint(AlarmPoint alarmPoint)
        {
            AlarmRecord alarmRecord = alarmPoint.GetAlarmRecord();
            if (alarmRecord.MakesSenseToBeAcknowledged())
            {
                alarmRecord.GenericState = State.Active;
                alarmRecord.Command = AlarmCommand.Acknowledge;
                alarmRecord.ChangeMethod = "AlarmEditor";
                alarmRecord.Kind = RecordKind.Active;
                alarmRecord.LogLine = "Alarm acknowledged";
                SetAlarmChange(alarmRecord);
            }
        }

        public void AcknowledgeAlarmPoints(IList<AlarmPoint> alarmPoints)
        {
            foreach (AlarmPoint alarmPoint in alarmPoints)
            {
                AcknowledgeAlarmPoint(alarmPoint);
            }
        }

        public void AcknowledgeAll()
        {
            // AlarmPoints is passed as IList<AlarmPoint>, so every point is tried; points that
            // can't be acknowledged are skipped one by one.
            AcknowledgeAlarmPoints(AlarmPoints);
        }

        /// <summary>
        /// Unlike acknowledge, this leaves GenericState unchanged and only sets the Reset command.
        /// It is skipped unless the record says a reset makes sense.
        /// </summary>
        public void ResetAlarmPoint(AlarmPoint alarmPoint)
        {
            AlarmRecord alarmRecord = alarmPoint.GetAlarmRecord();
            if (alarmRecord.MakesSenseToBeReset())
            {
                alarmRecord.Command = AlarmCommand.Reset;
                alarmRecord.ChangeMethod = "AlarmEditor";
                alarmRecord.Kind = RecordKind.Active;
                alarmRecord.LogLine = "Alarm reset";
                SetAlarmChange(alarmRecord);
            }
        }

        public void ResetAlarmPoints(IList<AlarmPoint> alarmPoints)
        {
            foreach (AlarmPoint alarmPoint in alarmPoints)
            {
                ResetAlarmPoint(alarmPoint);
            }
        }

        public void ResetAll()
        {
            ResetAlarmPoints(AlarmPoints);
        }

        /// <summary>
        /// Applies unconditionally. The record gets the requested state, Unacknowledged kind, empty
        /// application fields, the current UTC client change time and fixed editor submitter
        /// values, and is then queued.
        /// </summary>
        public void SetAlarmPointState(AlarmPoint alarmPoint, State state)
        {
            AlarmRecord alarmRecord = alarmPoint.GetAlarmRecord();

            alarmRecord.GenericState = state;

            alarmRecord.ChangeMethod = "AlarmEditor";
            alarmRecord.Kind = RecordKind.Unacknowledged;

            alarmRecord.RecordFlags = RecordFlags.Unkown;

            alarmRecord.LogLine = "Alarm testing";

            alarmRecord.ApplicationState = "";
            alarmRecord.ApplicationTag = "";
            alarmRecord.ClientChangeTime = DateTime.UtcNow;
            alarmRecord.SubmitterInstanceId = "AlarmEditor";
            alarmRecord.SubmitterInstanceName = "AlarmEditor";
            alarmRecord.SubmitterTypeId = new Guid("A7816908-CA40-4B7A-9C90-7C7F3677B573");
            SetAlarmChange(alarmRecord);
        }

        public void SetAlarmPointsState(IList<AlarmPoint> alarmPoints, State state)
        {
            foreach (AlarmPoint alarmPoint in alarmPoints)
            {
                SetAlarmPointState(alarmPoint, state);
            }
        }

        /// <summary>
        /// Builds the serialized form, the inverse of Update; every child of the tree root is
        /// expected to be an AlarmTree.
        /// </summary>
        public AlarmServerConfigurationData GetAlarmServerConfiguration()
        {
            AlarmServerConfigurationData alarmServerConfiguration = new AlarmServerConfigurationData();

            alarmServerConfiguration.AlarmServerIdentity = m_AlarmServerIdentity;
            alarmServerConfiguration.DomainServerIdentity = m_DomainServerIdentity;

            foreach (AlarmPoint alarmPoint in AlarmPoints)
            {
                RALROVO.AlarmServer.Shared.Definition.AlarmPoint ap = alarmPoint.GetAlarmPoint();
                alarmServerConfiguration.AlarmPoints.Add(ap.Id, ap);
            }

            foreach (AlarmTree alarmTree in AlarmTrees.ChildNodes)
            {
                alarmServerConfiguration.AlarmTrees.Add(alarmTree.GetAlarmTree());
            }

            return alarmServerConfiguration;
        }

        private void IncrementId()
        {
            m_TransactionId++;
        }
        #endregion Public methods

        #region IDataModelContext Members

        public UndoManager UndoManager
        {
            get { return m_UndoManager; }
        }

        /// <summary>
        /// Changes inside a transaction don't advance the id; the closing PopTransaction does that
        /// once.
        /// </summary>
        public void OnDataModelChange(IDataModel obj, long changeId)
        {
            if (m_TransactionStack == 0)
            {
                IncrementId();
            }
        }

        /// <summary>
        /// Throws on a pop with no matching push. For example, Push, three changes, then Pop
        /// advances TransactionId by 1, while the same three changes outside a transaction advance
        /// it by 3. With nested pushes, only the pop that brings the depth back to zero advances
        /// it.
        /// </summary>
        public void PopTransaction()
        {
            if (m_TransactionStack == 0)
                throw new ApplicationException();
            m_TransactionStack--;

            if (CanChangeUndoManager) UndoManager.PopTransaction();
            if (m_TransactionStack == 0)
            {
                IncrementId();
            }
        }

        /// <summary>
        /// Must be balanced by a later PopTransaction.
        /// </summary>
        public void PushTransaction()
        {
            m_TransactionStack++;
            if (CanChangeUndoManager) UndoManager.PushTransaction();
        }

        public long TransactionId
        {
            get { return m_TransactionId; }
        }

        /// <summary>
        /// False while the undo manager is replaying, so transaction pushes and pops are not
        /// forwarded to it then.
        /// </summary>
        public bool CanChangeUndoManager
        {
            get { return (UndoManager != null && !UndoManager.PerformingUndoRedo); }
        }
        #endregion IDataModelContext Members
    }
}
