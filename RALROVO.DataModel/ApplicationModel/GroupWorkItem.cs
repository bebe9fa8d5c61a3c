using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.Linq;
using RALROVO.DataModel;

namespace RALROVO.ApplicationModel
{
    /// <summary>
    /// Runs a fixed set of child work items as one. Its progress is the mean of the children's
    /// progress, and it ends once every child is Finished, FinishedWithError or Cancelled.
    /// </summary>
    public class GroupWorkItem : IComposableWorkItem
    {
        /// <summary>
        /// WorkItems to be managed
        /// </summary>
        private List<IWorkItem> m_WorkItems = new List<IWorkItem>();

        #region Properties
        /// <summary>
        /// Some additional context to be expressed when reporting progress
        /// </summary>
        public Func<GroupWorkItem, string> StatusFactory { get; set; }

        /// <summary>
        /// Returns all attached workItems
        /// </summary>
        public IEnumerable<IWorkItem> SubItems
        {
            // A read-only wrapper over the live list; the children are fixed after construction.
            get { return m_WorkItems.AsReadOnly(); }
        }
        #endregion

        #region Implementation of IWorkItem
        public double Progress { get { return m_Progress; } protected set { m_Progress = value; this.RaisePropertyChanged("Progress"); } }

        public WorkItemStatus WorkStatus { get { return m_WorkerStatus; } protected set { m_WorkerStatus = value; this.RaisePropertyChanged("WorkStatus"); } }

        public string WorkItemName { get { return m_WorkItemName; } protected set { m_WorkItemName = value; this.RaisePropertyChanged("WorkItemName"); } }

        public string WorkItemStateDescription { get { return m_WorkItemStateDescription; } protected set { m_WorkItemStateDescription = value; this.RaisePropertyChanged("WorkItemStateDescription"); } }
        
        public Exception Error { get { return this.m_Error; } protected set { this.m_Error = value; this.RaisePropertyChanged("Error"); } }
        #endregion
        #region Handlebars
        /// <summary>
        /// Holds Progress property
        /// </summary>
        private double m_Progress;

        /// <summary>
        /// Holds WorkStatus property
        /// </summary>
        private WorkItemStatus m_WorkerStatus;

        /// <summary>
        /// Holds WorkItemName property
        /// </summary>
        private string m_WorkItemName;

        /// <summary>
        /// Holds WorkItemStateDescription property
        /// </summary>
        private string m_WorkItemStateDescription;

        /// <summary>
        /// Holds Error property
        /// </summary>
        private Exception m_Error;

        /// <summary>
        /// Whether to pass or not the error of child items to this one, (by setting a general error)
        /// </summary>
        private bool m_PassAnyError;
        #endregion

        #region Methods
        /// <summary>
        /// Start executing all sub processes
        /// </summary>
        public void Start()
        {
            // Only a group that has not started starts its children, in list order. The status
            // turns Running before the first child starts, so a child that finishes at once can
            // finish the group.
            if (this.WorkStatus == WorkItemStatus.NotStarted)
            {
                this.WorkStatus = WorkItemStatus.Running;
                foreach (IWorkItem workItem in this.SubItems)
                {
                    workItem.Start();
                }
            }
        }

        /// <summary>
        /// Cancel all processes
        /// </summary>
        public void Cancel()
        {
            // Only a running group cancels. Each child gets Cancel, and the group is marked
            // Cancelled at once, whatever the children then do.
            if (this.WorkStatus == WorkItemStatus.Running)
            {
                foreach (IWorkItem workItem in this.SubItems)
                {
                    workItem.Cancel();
                }
                this.WorkStatus = WorkItemStatus.Cancelled;
            }
        }
        #endregion

        #region INotifyPropertyChange members
        /// <summary>
        /// Generic event for PropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyname)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }
        #endregion

        #region ICommandable
        private CommandModel[] m_commands;
        /// <summary>
        /// Attached commands to this object.
        /// </summary>
        public IEnumerable<CommandModel> Commands
        {
            get { return m_commands; }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Default constructor
        /// </summary>
        protected GroupWorkItem()
        {
            // Set through the field, so NotStarted is recorded without a change notification.
            this.m_commands = new CommandModel[] { WorkItemCommands.StartCommandModel, WorkItemCommands.CancelCommandModel };
            this.m_WorkerStatus = WorkItemStatus.NotStarted;
        }

        public GroupWorkItem(IEnumerable<IWorkItem> items)
            : this() 
        {
            this.m_WorkItems.AddRange(items);
            foreach (IWorkItem item in this.SubItems) 
            {
                // Subscribed once per entry, so a child passed twice is counted twice in Progress
                // and notifies twice.
                item.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);
            }
        }
        /// <summary>
        /// Constructor with an array of workItems to attach.
        /// </summary>
        /// <param name="items"></param>
        public GroupWorkItem(bool passAnyError, IEnumerable<IWorkItem> items)
            : this(items) 
        {
            // When true, a child error is not wrapped into this group's Error, so the group can
            // still end as Finished.
            this.m_PassAnyError = passAnyError;
        }

        

        /// <summary>
        /// Constructor with an array of workItems to attach.
        /// </summary>
        /// <param name="items"></param>
        public GroupWorkItem(params IWorkItem[] items)
            : this((IEnumerable<IWorkItem>)items) { }
        /// <summary>
        /// Constructor with an array of workItems to attach.
        /// </summary>
        /// <param name="items"></param>
        public GroupWorkItem(bool passAnyError, params IWorkItem[] items)
            : this(passAnyError, (IEnumerable<IWorkItem>)items) { }

        /// <summary>
        /// Constructor with an status factory method and workItems to attach
        /// </summary>
        /// <param name="statusFactory"></param>
        /// <param name="passAnyError"></param>
        /// <param name="items"></param>
        public GroupWorkItem(Func<GroupWorkItem, string> statusFactory, bool passAnyError, params IWorkItem[] items)
            : this(passAnyError, (IEnumerable<IWorkItem>)items)
        {
            this.StatusFactory = statusFactory;
        }

        /// <summary>
        /// Collect progress from all inner workItems in order to produce a full progress
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only status and progress changes trigger a recompute; other child properties are
            // ignored.
            if ((e.PropertyName == "WorkStatus") || (e.PropertyName == "Progress"))
            {
                double jobProgress = 0;
                bool allAreDone = true;
                Exception error = null;
                foreach (IWorkItem workItem in this.SubItems)
                {
                    // Cancelled counts as done, so a group whose children were all cancelled still
                    // ends as Finished or FinishedWithError, unless the group itself was cancelled.
                    allAreDone &= (workItem.WorkStatus == WorkItemStatus.Finished) || 
                                    (workItem.WorkStatus == WorkItemStatus.FinishedWithError) ||
                                    (workItem.WorkStatus == WorkItemStatus.Cancelled);
                    // The last child in list order that has an error wins.
                    error = (workItem.Error == null) ? error : workItem.Error;
                    jobProgress += workItem.Progress;
                }
                // Mean of the children's progress. Example: children at 0.5, 1.0 and 0.0 give 1.5
                // / 3 = 0.5. The count is never zero here, since only a child can raise this
                // event.
                this.Progress = jobProgress / (m_WorkItems.Count);
                // Throw error and say it's full done
                if (allAreDone)
                {
                    // The wrapping happens only once every child is done, and only when
                    // m_PassAnyError is false.
                    if ((error != null) && (!this.m_PassAnyError))
                    {
                        this.Error = new ApplicationException("An error ocurred on child items", error);
                    }
                    // Once all children report done, the final status is set, keeping the Cancelled
                    // status set by Cancel.
                    if (this.WorkStatus != WorkItemStatus.Cancelled)
                    {
                        this.WorkStatus = (this.Error == null) ? WorkItemStatus.Finished : WorkItemStatus.FinishedWithError;
                    }
                }
                // Format the statusDescription
                Func<GroupWorkItem, string> statusFactory = this.StatusFactory;
                if (statusFactory != null)
                {
                    // Called after every status or progress change, with this group's values
                    // already updated.
                    this.WorkItemStateDescription = statusFactory(this);
                }
            }
        } 
        #endregion
    }
}
