/*
 * Implements a lock-guarded status state machine for work items. Start moves NotStarted to Running
 * and calls the derived StartCore. Cancel only marks a Running item as Cancelling, and the derived
 * work later calls DoCancelOrFinish to settle into Cancelled, Finished or FinishedWithError;
 * AfterCancelOrFinish then runs once for that transition. ReportError records an exception only
 * while the item is Running or Cancelling, and that choice decides between Finished and
 * FinishedWithError. Every status change goes through the private WorkStatus setter, which raises
 * PropertyChanged so listeners such as GroupWorkItem see each step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RALROVO.DataModel;

namespace RALROVO.ApplicationModel {
    /// <summary>
    /// Common base-class for work-items.
    /// </summary>
    public abstract class WorkItemBase: IWorkItem {
        #region Implementation of IWorkItem
        /// <summary>
        /// Unlike status, progress is not guarded by the lock. Each assignment raises
        /// PropertyChanged, which a parent group uses to recompute its average.
        /// </summary>
        public double Progress { get { return m_Progress; } protected set { m_Progress = value; this.RaisePropertyChanged("Progress"); } }

        /// <summary>
        /// The setter is private, so only Start, Cancel, DoCancelOrFinish and the constructor
        /// change status. Those methods hold m_StatusLock, so PropertyChanged handlers for
        /// WorkStatus run while the lock is held.
        /// </summary>
        public WorkItemStatus WorkStatus { get { return m_WorkerStatus; } private set { m_WorkerStatus = value; this.RaisePropertyChanged("WorkStatus"); } }

        public void Start() 
        {
            // The lock makes the check and the change one atomic step, so two concurrent Start
            // calls cannot both reach StartCore.
            lock (this.m_StatusLock)
            {
                if (this.WorkStatus == WorkItemStatus.NotStarted)
                {
                    this.WorkStatus = WorkItemStatus.Running;
                    // StartCore runs inside the lock after the status is already Running. A
                    // StartCore that calls DoCancelOrFinish on the same thread re-enters the lock,
                    // because C# locks are reentrant, and can finish at once. A StartCore that
                    // blocks keeps Cancel and ReportError waiting.
                    this.StartCore();
                }
            }
        }

        public void Cancel()
        {
            lock (this.m_StatusLock)
            {
                // Cancel never stops the work itself. The derived work must notice Cancelling and
                // call DoCancelOrFinish. On a NotStarted, Cancelling or finished item the call
                // does nothing.
                if (WorkStatus == WorkItemStatus.Running)
                {
                    this.WorkStatus = WorkItemStatus.Cancelling;
                }
            }
        }

        public string WorkItemName { get { return m_WorkItemName; } protected set { m_WorkItemName = value; this.RaisePropertyChanged("WorkItemName"); } }

        public string WorkItemStateDescription { get { return m_WorkItemStateDescription; } protected set { m_WorkItemStateDescription = value; this.RaisePropertyChanged("WorkItemStateDescription"); } }
        
        /// <summary>
        /// This setter is not locked or status-checked. ReportError is the guarded path for
        /// recording failures.
        /// </summary>
        public Exception Error { get { return this.m_Error; } protected set { this.m_Error = value; this.RaisePropertyChanged("Error"); } }
        #endregion
        #region Fields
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
        /// There is one lock object per instance. It serialises Start, Cancel, DoCancelOrFinish and
        /// ReportError.
        /// </summary>
        private object m_StatusLock = new object();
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
        /// <summary>
        /// Attached commands to this object.
        /// </summary>
        public virtual IEnumerable<CommandModel> Commands
        {
            get { return m_commands; }
        }

        private CommandModel[] m_commands;
        #endregion
        #region Methods
        /// <summary>
        /// Default constructor
        /// </summary>
        public WorkItemBase() 
        {
            // The command model objects are shared by all instances; each one acts on whichever
            // target it is handed.
            this.m_commands = new CommandModel[] { WorkItemCommands.CancelCommandModel, WorkItemCommands.StartCommandModel };
            // The assignment goes through the property, but no handler can be subscribed yet
            // during construction.
            this.WorkStatus = WorkItemStatus.NotStarted;
        }

        /// <summary>
        /// The actual start work
        /// </summary>
        protected abstract void StartCore();

        /// <summary>
        /// Completes a cancelling or running work-progress
        /// </summary>
        protected void DoCancelOrFinish()
        {
            lock (this.m_StatusLock)
            {
                // The flag makes AfterCancelOrFinish run only when a transition actually happened.
                // A second call after Cancelled, Finished or FinishedWithError, or a call before
                // Start, changes nothing.
                bool updated = false;
                if (this.WorkStatus == WorkItemStatus.Cancelling)
                {
                    this.WorkStatus = WorkItemStatus.Cancelled;
                    updated = true;
                }
                else if (this.WorkStatus == WorkItemStatus.Running)
                {
                    // Example: if ReportError ran while Running, this call gives
                    // FinishedWithError. A Cancelling item always becomes Cancelled, even when an
                    // error was reported.
                    this.WorkStatus = (this.Error == null) ? WorkItemStatus.Finished : WorkItemStatus.FinishedWithError;
                    updated = true;
                }
                if (updated)
                {
                    // The hook runs while m_StatusLock is still held, after the final status has
                    // been raised.
                    this.AfterCancelOrFinish();
                }
            }
        }

        protected void ReportError(Exception exc)
        {
            lock(this.m_StatusLock)
            {
                // Errors reported before start or after completion are dropped. A later report
                // while Running or Cancelling overwrites an earlier one.
                if (this.WorkStatus == WorkItemStatus.Cancelling || this.WorkStatus == WorkItemStatus.Running)
                {
                    this.Error = exc;
                }
            }
        }

        /// <summary>
        /// Called when work is Cancelled or Finished. Basic functionality of Cancelled and Finish is done in DoCancelOrFinish method.
        /// </summary>
        protected abstract void AfterCancelOrFinish();
        #endregion
    }
}
