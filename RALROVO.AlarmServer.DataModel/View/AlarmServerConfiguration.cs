/*
 * Wraps a data-layer alarm server configuration for WPF binding, exposing its alarm points, trees
 * and server identity, and passing edits, metadata, removals and undo/redo on to it. Setting a
 * configuration refills the root collection with its tree root, selects the first tree and sorts
 * the alarm points' default view newest first. The constructor starts three dispatcher timers,
 * each running its own visitor traversal over AlarmTrees every five seconds. A tick does nothing
 * while AlarmTrees is null. StartUpdate and StopUpdate start or stop the configuration's updater
 * and notifier and call Activate or Deactivate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using RALROVO.DataModel;
using RALROVO.DataModel.VisitorPattern;
using RALROVO.AlarmServer.DataModel.Data;
using System.Windows.Data;
using System.ComponentModel;
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.DataModel.WrapperViews;
using RALROVO.Core.Collections.Tree;
using System.Windows;

namespace RALROVO.AlarmServer.DataModel.View
{
    public class AlarmServerConfiguration : ViewModelBase
    {
        /// <summary>
        /// Collection pour ajouter à chaque MainWindow un root.
        /// </summary>
        private ObservableCollection<Data.AlarmTreesRoot> m_AlarmTreesRoot = new ObservableCollection<Data.AlarmTreesRoot>();

        #region View Properties

        /// <summary>
        /// Backing field for the tree selected in the view; it is set automatically to the first
        /// child whenever a non-null tree root is assigned.
        /// </summary>
        private Data.AlarmTree m_SelectedAlarmTree;
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public Data.AlarmTree SelectedAlarmTree { get { return m_SelectedAlarmTree; } set { m_SelectedAlarmTree = value; RaisePropertyChanged("SelectedAlarmTree"); } }

        /// <summary>
        /// The wrapped data configuration, null until SetAlarmServerConfiguration receives one.
        /// RefreshPeriod, SetMetadata, the Add methods, GetAlarmPoint, RemoveItems, Undo and Redo
        /// dereference it without a check, so they require it to be set.
        /// </summary>
        private Data.AlarmServerConfiguration m_AlarmServerConfiguration;
        
        private Data.AlarmTreesRoot m_AlarmTrees;
        public Data.AlarmTreesRoot AlarmTrees 
        { 
            get 
            { 
                return m_AlarmTrees; 
            } 
            // Private so that only SetAlarmServerConfiguration and ClearAlarmServerConfiguration
            // replace the tree root; assigning null leaves SelectedAlarmTree as it was.
            private set 
            {
                m_AlarmTrees = value;
                RaisePropertyChanged("AlarmTrees");
                
                // Select the first tree on loading
                if (m_AlarmTrees != null)
                {
                    // Only the first child is needed, so one MoveNext is enough; with no children
                    // the selection keeps its previous value.
                    IEnumerator<RALROVO.DataModel.TreeDataModel> treeEnumerator = m_AlarmTrees.ChildNodes.GetEnumerator();
                    if (treeEnumerator.MoveNext())
                    {
                        // The as cast makes the selection null if the first child is not an
                        // AlarmTree.
                        SelectedAlarmTree = treeEnumerator.Current as Data.AlarmTree;                        
                    }
                }
            }
        }

        /// <summary>
        /// Forwards to the data configuration, so SetAlarmServerConfiguration raises its change
        /// notification by hand.
        /// </summary>
        public ObservableCollection<Data.AlarmPoint> AlarmPoints { get { if (m_AlarmServerConfiguration != null)return m_AlarmServerConfiguration.AlarmPoints; return null; } }
        /// <summary>
        /// Holds at most one entry, the current tree root, giving tree controls a collection to
        /// bind to.
        /// </summary>
        public ObservableCollection<Data.AlarmTreesRoot> AlarmTreesRoot { get { return m_AlarmTreesRoot; } }

        public int RefreshPeriod
        {
            get
            {
                // Both the getter and the setter require a configuration with a non-null
                // AlarmPointsUpdater.
                return m_AlarmServerConfiguration.AlarmPointsUpdater.RefreshPeriod;
            }
            set
            {
                m_AlarmServerConfiguration.AlarmPointsUpdater.RefreshPeriod = value;
            }
        }

        #region TimerManagement

        private System.Windows.Threading.DispatcherTimer m_AlarmPointsCountTimer;

        public System.Windows.Threading.DispatcherTimer AlarmPointsCountTimer
        {
            get { return m_AlarmPointsCountTimer; }
            private set
            {
                m_AlarmPointsCountTimer = value;
            }
        }

        private System.Windows.Threading.DispatcherTimer m_LastAlarmPointTimer;

        public System.Windows.Threading.DispatcherTimer LastAlarmPointTimer
        {
            get { return m_LastAlarmPointTimer; }
            private set
            {
                m_LastAlarmPointTimer = value;
            }
        }

        private System.Windows.Threading.DispatcherTimer m_GenericStateCounterTimer;

        public System.Windows.Threading.DispatcherTimer GenericStateCounterTimer
        {
            get { return m_GenericStateCounterTimer; }
            private set
            {
                m_GenericStateCounterTimer = value;
            }
        }

        #endregion

        #region TraversersManagement

        /// <summary>
        /// Each traverser is created once with its own visitor and reused on every timer tick.
        /// </summary>
        private InterruptibleTraverser m_AlarmPointsCountTraverser = new InterruptibleTraverser(new AlarmPointsCounterVisitor());

        public InterruptibleTraverser AlarmPointsCountTraverser
        {
            get { return m_AlarmPointsCountTraverser; }
            private set
            {
                m_AlarmPointsCountTraverser = value;
            }
        }

        private InterruptibleTraverser m_LastAlarmPointTraverser = new InterruptibleTraverser(new LastAlarmVisitor());

        public InterruptibleTraverser LastAlarmPointTraverser
        {
            get { return m_LastAlarmPointTraverser; }
            private set
            {
                m_LastAlarmPointTraverser = value;
            }
        }

        private InterruptibleTraverser m_GenericStateCounterTraverser = new InterruptibleTraverser(new GenericStateCounterVisitor());

        public InterruptibleTraverser GenericStateCounterTraverser
        {
            get { return m_GenericStateCounterTraverser; }
            private set
            {
                m_GenericStateCounterTraverser = value;
            }
        }

        #endregion
        
        /// <summary>
        /// Null when no configuration is set.
        /// </summary>
        public RALROVO.Core.Access.Server.ServerIdentity AlarmServerIdentity { get { if (m_AlarmServerConfiguration != null)return m_AlarmServerConfiguration.AlarmServerIdentity; return null; } }

        #endregion

        /// <summary>
        /// Chaining to null still registers the views and starts all three timers; their ticks do
        /// nothing until a configuration with trees is set.
        /// </summary>
        public AlarmServerConfiguration()
            :this(null)
        {
        }

        public AlarmServerConfiguration(Data.AlarmServerConfiguration alarmServerConfiguration)
        {
            // Views are registered and the configuration is set before the timers start, so the
            // first ticks can already see AlarmTrees.
            InitializeViewsManager();
            SetAlarmServerConfiguration(alarmServerConfiguration);
            InitializeAlarmPointsCountTraverser();
            InitializeLastAlarmPointTraverser();
            InitializeGenericStateCounterTraverser();
        }

        public void ClearAlarmServerConfiguration()
        {
            // The updater and notifier are stopped before anything is cleared, so they stop
            // updating the configuration while it is being emptied.
            Console.WriteLine("View/AlarmServerConfiguration: StopUpdate()");
            StopUpdate();
            Console.WriteLine("View/AlarmServerConfiguration: Clear()");
            // Nulling the tree root turns later timer ticks into no-ops; the selected tree is not
            // reset.
            AlarmTrees = null;
            AlarmTreesRoot.Clear();
            Console.WriteLine("View/AlarmServerConfiguration: ClearConfiguration()");
            if (m_AlarmServerConfiguration != null)
            {
                m_AlarmServerConfiguration.ClearConfiguration();
            }
        }
        
        /// <summary>
        /// With null, only the root collection is cleared; AlarmTrees and the selection keep their
        /// previous values.
        /// </summary>
        public void SetAlarmServerConfiguration(Data.AlarmServerConfiguration alarmServerConfiguration)
        {
            m_AlarmServerConfiguration = alarmServerConfiguration;
            
            // Clear
            AlarmTreesRoot.Clear();

            if (m_AlarmServerConfiguration != null)
            {
                this.RaisePropertyChanged("AlarmPoints");
                this.AlarmTrees = m_AlarmServerConfiguration.AlarmTrees;
                // The default view of AlarmPoints is then sorted by ClientChangeTime, newest
                // first; each call adds another SortDescription to the view of that collection.
                this.AlarmTreesRoot.Add(AlarmTrees);

                ((ListCollectionView)CollectionViewSource.GetDefaultView(this.AlarmPoints)).SortDescriptions.Add(new SortDescription("ClientChangeTime", ListSortDirection.Descending));
            }
        }

        public void SetMetadata(string treeID, string path, List<MetadataItem> metadataItems)
        {
            // The tree id and path are combined into one PathDefinition and paired with the
            // metadata items for the data configuration.
            m_AlarmServerConfiguration.SetMetadata(new SetMetadataItemCouple(new PathDefinition(treeID, path), metadataItems));
        }

        public Data.AlarmTree AddAlarmTree(string id, string name, bool definesRight)
        {
            return m_AlarmServerConfiguration.AddAlarmTree(id, name, definesRight);
        }

        public Data.AlarmTreeFolder AddAlarmTreeFolder(string name)
        {
            return m_AlarmServerConfiguration.AddAlarmTreeFolder(name);
        }

        public Data.AlarmPoint AddAlarmPoint(string id, string name)
        {
            return m_AlarmServerConfiguration.AddAlarmPoint(id, name);
        }

        public Data.AlarmPoint GetAlarmPoint(string guid)
        {
            return m_AlarmServerConfiguration.AlarmPoints.GetValue(guid);
        }

        public void RemoveItems(IList selectedItems, bool removeAllOccurences)
        {
            m_AlarmServerConfiguration.RemoveItems(selectedItems, removeAllOccurences);
        }

        /// <summary>
        /// The checks run in order and return false at the first gap; for example, an identity
        /// whose Uri is an empty string fails before its Name or Password is read. Password must be
        /// non-null once Uri and Name pass.
        /// </summary>
        public bool IsServerIdentityFilled()
        {
            // A new configuration has no identity until one is downloaded.
            if (m_AlarmServerConfiguration == null || m_AlarmServerConfiguration.AlarmServerIdentity == null)
            {
                return false;
            }
            if (m_AlarmServerConfiguration.AlarmServerIdentity.Uri == null)
            {
                return false;
            }
            if (m_AlarmServerConfiguration.AlarmServerIdentity.Uri == String.Empty)
            {
                return false;
            }
            if (m_AlarmServerConfiguration.AlarmServerIdentity.Name == String.Empty)
            {
                return false;
            }
            if (m_AlarmServerConfiguration.AlarmServerIdentity.Password.Text == String.Empty)
            {
                return false;
            }
            return true;
        }

        #region Objects activity Management

        /// <summary>
        /// Same as StartUpdate(true): the alarm notifier is started too.
        /// </summary>
        public void StartUpdate()
        {
            StartUpdate(true);
        }

        /// <summary>
        /// Activate is called only when a configuration is set, whether or not the updater or
        /// notifier exist.
        /// </summary>
        public void StartUpdate(bool enableAlarmNotifier)
        {
            if (m_AlarmServerConfiguration != null)
            {
                if (m_AlarmServerConfiguration.AlarmPointsUpdater != null)
                {
                    m_AlarmServerConfiguration.AlarmPointsUpdater.Start();
                }
                if (enableAlarmNotifier && m_AlarmServerConfiguration.AlarmNotifier != null)
                {
                    m_AlarmServerConfiguration.AlarmNotifier.Start();
                }
                Activate();
            }
        }
        
        /// <summary>
        /// Unlike StartUpdate, Deactivate runs even when no configuration is set.
        /// </summary>
        public void StopUpdate()
        {
            if (m_AlarmServerConfiguration != null)
            {
                if (m_AlarmServerConfiguration.AlarmPointsUpdater != null)
                {
                    m_AlarmServerConfiguration.AlarmPointsUpdater.Stop();
                }
                if (m_AlarmServerConfiguration.AlarmNotifier != null)
                {
                    m_AlarmServerConfiguration.AlarmNotifier.Stop();
                }
            }
            Deactivate();
        }

        #endregion

        #region UndoRedo Management

        /// <summary>
        /// Undo and redo act on the data configuration's undo manager; with no configuration set
        /// there is nothing to undo or redo.
        /// </summary>
        public bool CanUndo()
        {
            // The null check short-circuits, so the undo manager is queried only when a
            // configuration exists.
            return m_AlarmServerConfiguration != null && m_AlarmServerConfiguration.UndoManager.CanUndo();
        }

        public void Undo()
        {
            // Requires a configuration; callers should test CanUndo first.
            m_AlarmServerConfiguration.UndoManager.Undo();
        }

        public bool CanRedo()
        {
            return m_AlarmServerConfiguration != null && m_AlarmServerConfiguration.UndoManager.CanRedo();
        }

        public void Redo()
        {
            // Requires a configuration; callers should test CanRedo first.
            m_AlarmServerConfiguration.UndoManager.Redo();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Maps each data tree type to its view type under the name "view"; being static, it runs
        /// again on every construction.
        /// </summary>
        private static void InitializeViewsManager()
        {
            // alarms
            ViewsManager.CurrentManager.AddNamedViewFor("view", typeof(Data.AlarmTreeItem), typeof(View.AlarmTreeItem), true);
            ViewsManager.CurrentManager.AddNamedViewFor("view", typeof(RALROVO.AlarmServer.DataModel.Data.AlarmTreeFolder), typeof(View.AlarmTreeFolder), true);
            ViewsManager.CurrentManager.AddNamedViewFor("view", typeof(Data.AlarmTree), typeof(View.AlarmTree), true);
            ViewsManager.CurrentManager.AddNamedViewFor("view", typeof(Data.AlarmTreesRoot), typeof(View.AlarmTreesRoot), true);
        }

        private void InitializeAlarmPointsCountTraverser()
        {
            AlarmPointsCountTimer = new System.Windows.Threading.DispatcherTimer();
            AlarmPointsCountTimer.Tick += new EventHandler(AlarmPointsCountTimer_Tick);
            // TimeSpan(days, hours, minutes, seconds), so (0, 0, 0, 5) is a five-second interval.
            AlarmPointsCountTimer.Interval = new TimeSpan(0, 0, 0, 5);
            // Started at construction, so counting runs for the whole life of the object,
            // including while updates are stopped.
            AlarmPointsCountTimer.Start();
        }

        private void AlarmPointsCountTimer_Tick(object sender, EventArgs e)
        {
            // count alarms and invalid alarm points
            if (AlarmTrees != null)
            {
                // Counts alarms and invalid alarm points by running the counter visitor over the
                // whole current tree root.
                AlarmPointsCountTraverser.RunVisitorOn(AlarmTrees);
            }
        }

        private void InitializeLastAlarmPointTraverser()
        {
            // Same five-second pattern as the count timer, driving the last-alarm visitor.
            LastAlarmPointTimer = new System.Windows.Threading.DispatcherTimer();
            LastAlarmPointTimer.Tick += new EventHandler(LastAlarmPointTimer_Tick);
            LastAlarmPointTimer.Interval = new TimeSpan(0, 0, 0, 5);
            LastAlarmPointTimer.Start();
        }

        private void LastAlarmPointTimer_Tick(object sender, EventArgs e)
        {
            if (AlarmTrees != null)
            {
                // Runs the last-alarm visitor over the current tree root.
                LastAlarmPointTraverser.RunVisitorOn(AlarmTrees);
            }
        }

        private void InitializeGenericStateCounterTraverser()
        {
            // Third timer, for the generic state counter, also on a five-second interval.
            GenericStateCounterTimer = new System.Windows.Threading.DispatcherTimer();
            GenericStateCounterTimer.Tick += new EventHandler(GenericStateCounterTimer_Tick);
            GenericStateCounterTimer.Interval = new TimeSpan(0, 0, 0, 5);
            GenericStateCounterTimer.Start();
        }

        private void GenericStateCounterTimer_Tick(object sender, EventArgs e)
        {
            if (AlarmTrees != null)
            {
                // Runs the generic state counter visitor over the current tree root.
                GenericStateCounterTraverser.RunVisitorOn(AlarmTrees);
            }
        }
        #endregion
    }
}
