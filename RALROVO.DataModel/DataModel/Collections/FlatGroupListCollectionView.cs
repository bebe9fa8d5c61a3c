using System.Windows.Data;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System;
using System.Reflection;
using System.Windows.Threading;

namespace RALROVO.DataModel.Collections
{
    /// <summary>
    /// Presents a grouped ListCollectionView as one flat list. Each active Group object is followed
    /// by its items when it is expanded. While grouping, Count, IndexOf and GetItemAt read the flat
    /// list, so headers take indices too. Example: group A (2 items, expanded) and group B (3
    /// items, collapsed) give Count 4: A, a1, a2, B.
    /// </summary>
    public class FlatGroupListCollectionView: ListCollectionView
    {
        #region Fields
        /// <summary>
        /// Keyed by CollectionViewGroup.Name, so a group keeps its Group wrapper, with its
        /// IsExpanded and IsActive, across regroupings. Entries are never removed here, so a group
        /// that disappears and comes back keeps its earlier state.
        /// </summary>
        private Dictionary<Object, Group> m_GroupConversionDictionary;

        /// <summary>
        /// Current groups in display order. ActualizeGroups rebuilds it and SortGroups orders it.
        /// </summary>
        private List<Group> m_BaseGroups;

        /// <summary>
        /// Headers and visible items in display order. While grouping, Count, IndexOf and GetItemAt
        /// read from this list.
        /// </summary>
        private List<Object> m_FlatList;

        /// <summary>
        /// Throttles regrouping to at most one rebuild per tick, one second apart. While the timer
        /// runs, source changes only set groupsRefreshRequest. DispatcherTimer ticks on the
        /// dispatcher of the thread that built this view.
        /// </summary>
        private DispatcherTimer m_GroupsRefreshTimer;
        // Control field to reset the timer again if there is another request of Refresh
        private bool groupsRefreshRequest;
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="list"></param>
        public FlatGroupListCollectionView(IList list) : base(list) 
        {

            this.InitializeProperties();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initilizses all necessary properties
        /// </summary>
        private void InitializeProperties()
        {
            m_GroupConversionDictionary = new Dictionary<object, Group>();
            m_BaseGroups = new List<Group>();
            m_FlatList = new List<object>();
            m_GroupsRefreshTimer = new DispatcherTimer();
            m_GroupsRefreshTimer.Interval = TimeSpan.FromSeconds(1);
            // In order to avoid re-executions of the method ActualizeGroups, try to avoid too much 
            // OnCollection changed, atleast for a given moment (every 1 sec)
            m_GroupsRefreshTimer.Tick += new EventHandler(m_GroupsRefreshTimer_Tick);
        }

        /// <summary>
        /// Returns the groups themselves instead of the original CollectionViewGroup list (we needed to change it to 
        /// IEnumerable so it could be sorted). Not as a generic list because a ReadOnly list is needed when accessing 
        /// this property.    
        /// </summary>
        public override System.Collections.ObjectModel.ReadOnlyObservableCollection<object> Groups
        {
            get
            {
                // The groups are exposed through the flat list instead
                return null;
            }
        }

        /// <summary>
        /// Returns the count, taking into account is  Grouping or not.
        /// </summary>
        public override int Count
        {
            get
            {
                // While grouping this counts headers plus the items of expanded groups, not the
                // source items.
                return this.IsGrouping ? m_FlatList.Count : base.Count;
            }
        }

        /// <summary>
        /// Returns the index of the item, taking into account is  Grouping or not.
        /// </summary>
        /// <param name="item">item whose index is desired</param>
        /// <returns>index of the item</returns>
        public override int IndexOf(object item)
        {
            // While grouping, a source item inside a collapsed or inactive group returns -1, and a
            // Group header has its own index.
            return this.IsGrouping ? m_FlatList.IndexOf(item) : base.IndexOf(item);
        }

        /// <summary>
        /// Returns the item at the index, taking into account is  Grouping or not.
        /// </summary>
        /// <param name="index">index of desired item</param>
        /// <returns>item at the given index</returns>
        public override object GetItemAt(int index)
        {
            // An out-of-range index returns null instead of throwing. The bound is the grouped or
            // ungrouped Count, whichever applies.
            if ((index < 0) || (index >= this.Count))
            {
                return null;
            }
            return this.IsGrouping ? m_FlatList[index] : base.GetItemAt(index);
        }

        /// <summary>
        /// Posted when a CollectionChanged event is raised.
        /// </summary>
        /// <param name="args"></param>
        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            // Ungrouped changes go straight to the base view. Grouped changes are not forwarded
            // one by one: listeners only see the Reset raised on the next tick, so the view can
            // trail the source by up to a second.
            if (!IsGrouping)
            {
                // No grouping, process normally
                base.OnCollectionChanged(args);
            }
            else 
            {
                // Use a Timer to avoid useless re-executions of ActualizeGroups
                // 1) If timer is not enabled, just start. ActualizeGroups will be executed and the timer will 
                // not allow it's execution during 1 second.
                // 2) We may have a string of Inserts (add more than one item)  or Removes (clear all?), we only
                // need to ActualizeGroups after one second of the last one, instead of one execution for every 
                // event.
                if (!m_GroupsRefreshTimer.IsEnabled) 
                {
                    // This is the first change in a quiet period. Start only arms the timer, and
                    // the rebuild runs on the first tick, one second from now.
                    m_GroupsRefreshTimer.Start();
                }
                else 
                {
                    // A rebuild is already pending. Marking the request makes the tick after the
                    // rebuild keep the timer running for one more round.
                    this.groupsRefreshRequest = true;
                }
            }
        }

        /// <summary>
        /// When the control timer ticks, apply the groups refresh 
        /// </summary>
        private void m_GroupsRefreshTimer_Tick(object sender, EventArgs e)
        {
            // Cleared first, so only changes arriving after this point ask for another round. The
            // order below matters: the flat list is built from the groups after they are updated
            // and sorted.
            this.groupsRefreshRequest = false;
            // Update groups according to the new base on the CollectionView.Groups property
            this.ActualizeGroups();
            // Sort the groups of the Dictinonary
            this.SortGroups();
            // Take them to a flat list, taking into account they have the IsActive and IsExpanded property, so we 
            // know what to display
            this.ActualizeFlatList();
            // Notify of the inner changes
            base.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
            // If there are not refresh request (while registered in the base Refresh method, so if there was 
            // changes to the base list the request will be true again...), stop the timer.
            if (!this.groupsRefreshRequest)
            {
                // No change arrived since the last tick. Stopping means the next change starts a
                // fresh one-second wait.
                m_GroupsRefreshTimer.Stop();
            }
        }

        /// <summary>
        /// Updates the inner Group objects upon changes in the collection.
        /// </summary>
        private void ActualizeGroups()
        {
            // Grouping is on but there are no groups. Only the base list is cleared; the
            // dictionary keeps the wrappers, so their states survive. The caller then builds an
            // empty flat list.
            if ((base.Groups == null) || (base.Groups.Count == 0))
            {
                // With Grouping=true but no Groups - > Clear all.
                this.m_BaseGroups.Clear();
                return;
            }
            // Create a temporary dictionary to save which groups are left after the changes (those who must not 
            // be removed as they are still there). In the end, the Groups of the Dictionary that are still there
            // after being removed from this collection must be removed.
            Dictionary<Object, Group> actualizedGroups = new Dictionary<Object, Group>();
            // Cycle the groups.
            foreach (Object baseGroup in base.Groups)
            {
                // Entries that are not a CollectionViewGroup are skipped and never reach the flat
                // list.
                if (baseGroup is CollectionViewGroup)
                {
                    CollectionViewGroup cvg = (baseGroup as CollectionViewGroup);
                    // If the ViewGroup is new, add it with a default setting of expanded and active
                    if (!m_GroupConversionDictionary.ContainsKey(cvg.Name))
                    {
                        // A new wrapper starts active and collapsed. Names must be non-null and
                        // unique: a null Name makes the dictionary calls throw
                        // ArgumentNullException, and a duplicate makes the add to actualizedGroups
                        // throw ArgumentException.
                        m_GroupConversionDictionary.Add(cvg.Name, new Group(cvg));
                    }
                    // Get the Group
                    Group group = m_GroupConversionDictionary[cvg.Name];
                    // Update Items, ItemsCount and default Name (if there is no Name.IsActive) with the new 
                    // ViewGroup. Also check the IsActive property of the new ViewGroup. If IsActive is true, 
                    // force the Group to be Active
                    group.Update(cvg);
                    // Add it to a temporary dictionary to check which objects will be left.
                    actualizedGroups.Add(cvg.Name, group);
                }
            }
            // Check which Groups must be removed, by deleting the ones still there from this collection.
            List<Group> toDelete = new List<Group>();
            foreach (Group group in m_BaseGroups)
            {
                // Once this loop ends, actualizedGroups holds only the groups that are new to
                // m_BaseGroups.
                if (actualizedGroups.ContainsKey(group.CollectionViewGroup.Name))
                {
                    actualizedGroups.Remove(group.CollectionViewGroup.Name);
                }
                else
                {
                    // Collected here and removed after the loop, because removing from
                    // m_BaseGroups while enumerating it throws.
                    toDelete.Add(group);
                }
            }
            // Remove all the ones that should not be there...
            foreach (Group group in toDelete) 
            {
                m_BaseGroups.Remove(group);
            }
            // ...and add all the ones that should be there.
            foreach (Group group in actualizedGroups.Values) 
            {
                // New groups are appended at the end; SortGroups moves them into place afterwards.
                m_BaseGroups.Add(group);
            }
            // No need to have PropertyChanged event in the base collectionViewGroup: the UI will be bound to the 
            // Group object, and upon an event here we should regenerate everything
            foreach (Group group in m_BaseGroups) 
            {
                // Only registered if the group has no handler yet
                group.RegisterSinglePropertyChangedEventHandler(new PropertyChangedEventHandler(group_PropertyChanged));
            }
        }

        /// <summary>
        /// Sorts the groups, locally
        /// </summary>
        public void SortGroups() 
        {
            // Uses Group.CompareTo, which orders by Name. Groups whose Names are not IComparable
            // compare equal, and List.Sort is not stable, so their relative order can change
            // between sorts.
            m_BaseGroups.Sort();
        }

        /// <summary>
        /// Generate a flat list of the grouping, taking into account whether the Groups are actve or expanded. 
        /// </summary>
        private void ActualizeFlatList() 
        {
            // Take only the Items of the expanded and active Groups to the flat list
            m_FlatList.Clear();
            // An inactive group contributes nothing, not even a header. An active but collapsed
            // group contributes only its header.
            foreach (Group group in m_BaseGroups)
            {
                if (group.IsActive)
                {
                    m_FlatList.Add(group);
                    if (group.IsExpanded)
                    {
                        foreach (object item in group.Items)
                        {
                            m_FlatList.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Event method to reset the view only if the property is IsActive or IsExpanded...
        /// Also, as groups are IActivable and IExpandable, calling Activate/Deactivate/Expand/Collapse will raise 
        /// this event (OnPropertyChanged) so should be managed from outside
        /// </summary>
        private void group_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Only visibility changes trigger a rebuild here. The rebuild runs at once without the
            // timer, because group membership has not changed.
            if ((e.PropertyName == "IsExpanded") || (e.PropertyName == "IsActive")) {
                // Take only the Items of the expanded and active Groups to the flat list
                this.ActualizeFlatList();
                // Notify of the inner changes
                base.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
            }
        }
        #endregion

        #region Internal class Group

        /// <summary>
        /// Wrapper class of CollectionViewGroup.
        /// Adds IsExpanded as well as notifications to support event triggered UI generaiton of objects
        /// ((for instance, a button to expand/collapse)).
        /// </summary>
        public class Group : INotifyPropertyChanged, IComparable
        {
            #region Fields
            /// <summary>
            /// Replaced on every Update, so Items, ItemCount and Name always read from the latest
            /// regrouping.
            /// </summary>
            private CollectionViewGroup m_CollectionViewGroup;

            private bool m_IsExpanded;

            private bool m_IsActive;
            #endregion

            #region Properties
            /// <summary>
            /// The actual CollectionViewGroup object.
            /// </summary>
            public CollectionViewGroup CollectionViewGroup 
            {
                get 
                {
                    return m_CollectionViewGroup;
                }
                // Private, so only the constructor and Update swap the wrapped group. Each swap
                // raises change notifications for all four properties that read from it.
                private set 
                {
                    this.m_CollectionViewGroup = value;
                    // Changed the object and all its main items
                    this.RaisePropertyChanged("CollectionViewGroup");
                    this.RaisePropertyChanged("Items");
                    this.RaisePropertyChanged("ItemCount");
                    this.RaisePropertyChanged("Name");
                }
            }
            
            /// <summary>
            /// Items property for binding path from CollectionViewGroup.
            /// </summary>
            public ReadOnlyObservableCollection<object> Items
            {
                 get 
                 {
                     return this.m_CollectionViewGroup.Items;
                 }
            }

            /// <summary>
            /// ItemCount property for binding path from CollectionViewGroup (to avoid binding to the CollectionViewGroup).
            /// </summary>
            public int ItemCount
            {
                get
                {
                    return m_CollectionViewGroup.ItemCount;
                }
            }

            /// <summary>
            /// Name property for binding path from CollectionViewGroup (to avoid binding to the CollectionViewGroup).
            /// </summary>
            public Object Name
            {
                get
                {
                    return this.m_CollectionViewGroup.Name;
                }
            }

            /// <summary>
            /// Whether the Group should show or not the child items.
            /// </summary>
            public bool IsExpanded 
            {
                get 
                {
                    return this.m_IsExpanded;
                }
                set 
                {
                    // Raises on every set, even when the value is unchanged. Each raise makes the
                    // owning view rebuild its flat list and send a Reset.
                    this.m_IsExpanded = value;
                    this.RaisePropertyChanged("IsExpanded");
                }
            }

            /// <summary>
            /// Whether the Group should show or not in the list.
            /// </summary>
            public bool IsActive
            {
                get
                {
                    return this.m_IsActive;
                }
                set
                {
                    // Same as IsExpanded: every set rebuilds the owning view's flat list.
                    this.m_IsActive = value;
                    this.RaisePropertyChanged("IsActive");
                }
            }
            #endregion

            #region Constructors
            /// <summary>
            /// Default constructor
            /// </summary>
            /// <param name="collectionViewGroup">CollectionViewGroup to be wrapped</param>
            public Group(CollectionViewGroup collectionViewGroup)
            {
                // Setting the property here raises PropertyChanged, but no handler can be attached
                // yet.
                this.CollectionViewGroup = collectionViewGroup;
                // The defaults are set through the fields, so no notification is raised: a new
                // group is active and collapsed.
                this.InitializeProperties();
            }

            /// <summary>
            /// Initializes IsExpanded and IsActive
            /// </summary>
            private void InitializeProperties()
            {
                // Default setting
                this.m_IsActive = true;
                this.m_IsExpanded = false;
            }
            #endregion

            #region Methods
            /// <summary>
            /// Updates the CollectionViewGroup wrapped as well as the default Name and IsActive setting (and saves
            /// IsActive to false if given by the name)
            /// </summary>
            /// <param name="collectionViewGroup">updated CollectionViewGroup</param>
            public void Update(CollectionViewGroup collectionViewGroup)
            {
                // IsActive is set through the field below, so a deactivation driven by the name
                // raises no PropertyChanged. The tick that calls Update rebuilds the flat list
                // anyway.
                this.CollectionViewGroup = collectionViewGroup;

                // If the group Name has a IsActive property or something like that, and it's value is false from
                // this collectionViewGroup, set IsActive false so the Group will remain inactive in the DataGridView.
                if (collectionViewGroup.Name == null)
                {
                    return;
                }
                // Looks up, by reflection, a public instance property named IsActive on the Name
                // object. A Name without such a property leaves IsActive as it was.
                PropertyInfo prop = collectionViewGroup.Name.GetType().GetProperty("IsActive");
                if (prop == null)
                {
                    return;
                }
                object isActive = prop.GetValue(collectionViewGroup.Name, null);
                if (isActive == null)
                {
                    return;
                }
                // The property must hold a bool, or this cast throws InvalidCastException. The
                // value is applied on every Update, so the name's value overrides the user's
                // choice in both directions.
                this.m_IsActive = (bool)isActive;
            }
            #endregion

            #region INotifyPropertyChanged
            /// <summary>
            /// PropertyChanged event to be raised by object change, so the binding of this object collection gets
            /// updated also.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raises PropertyChanged event
            /// </summary>
            /// <param name="propertyName">name of the changed property</param>
            private void RaisePropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion

            #region IComparable
            /// <summary>
            /// Compare to other Group object. To be postponed to the object neccessities, or customized by sorting.
            /// </summary>
            /// <param name="obj">other Group object</param>
            /// <returns>1 if this group is greater than the comparing, -1 otherwise, 0 if equal (by name)</returns>
            public int CompareTo(object obj) 
            {
                // Ordering is the Name's own CompareTo, so all group names should share one
                // comparable type.
                if ((obj is Group) && (Name is IComparable))
                {
                    // Sort by name, comparing equally treated types (Name as IComparable), and not by the actual 
                    // objects
                    return ((Name as IComparable).CompareTo((obj as Group).Name as IComparable));
                }
                // A non-Group argument, or a Name that is not IComparable, compares as equal.
                return 0;
            }
            #endregion


            /// <summary>
            /// Keeps only the first handler and assigns it as the whole delegate; later calls are
            /// ignored. This ties each Group to the first view that registered it.
            /// </summary>
            public void RegisterSinglePropertyChangedEventHandler(PropertyChangedEventHandler propertyChangedEventHandler)
            {
                // Can only register one event handler
                if (this.PropertyChanged == null)
                {
                    this.PropertyChanged = propertyChangedEventHandler;
                }
            }

            public override string ToString()
            {
                // Example: a group named A with 3 items gives "A [3]".
                return Name + " [" + ItemCount + "]";
            }
        }
        #endregion
    }
}
