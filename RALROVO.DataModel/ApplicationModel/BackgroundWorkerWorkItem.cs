/*
 * Adapts a BackgroundWorker to the IWorkItem contract. Start and Cancel forward to RunWorkerAsync
 * and CancelAsync. Progress, status, name and state description are kept in fields whose protected
 * setters raise PropertyChanged, so bound views and a parent GroupWorkItem can follow them. The
 * constructor turns on cancellation support and attaches the shared cancel and start command
 * models.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System;
using RALROVO.DataModel;

namespace RALROVO.ApplicationModel {
    public class BackgroundWorkerWorkItem : BackgroundWorker, IWorkItem, INotifyPropertyChanged, ICommandable {
        #region Fields
        private double m_Progress;

        private WorkItemStatus m_WorkerStatus;

        private string m_WorkItemName;

        private string m_WorkItemStateDescription;
        #endregion
        #region Implementation of IWorkItem
        /// <summary>
        /// The value is stored before the event is raised, so handlers that read Progress see the
        /// new value. The event fires on every assignment, even when the value is unchanged.
        /// </summary>
        public double Progress { get { return m_Progress; } protected set { m_Progress = value; this.RaisePropertyChanged("Progress"); } }

        public WorkItemStatus WorkStatus { get { return m_WorkerStatus; } protected set { m_WorkerStatus = value; this.RaisePropertyChanged("WorkStatus"); } }

        /// <summary>
        /// For backgroundWorker sake, start is to be called from outside.
        /// </summary>
        public void Start() 
        {
            // BackgroundWorker throws InvalidOperationException if the worker is already busy, so
            // calling Start twice while running fails.
            this.RunWorkerAsync();
        }

        public string WorkItemName { get { return m_WorkItemName; } protected set { m_WorkItemName = value; this.RaisePropertyChanged("WorkItemName"); } }

        public string WorkItemStateDescription { get { return m_WorkItemStateDescription; } protected set { m_WorkItemStateDescription = value; this.RaisePropertyChanged("WorkItemStateDescription"); } }

        public void Cancel()
        {
            // CancelAsync only sets CancellationPending. The DoWork code has to check that flag
            // and stop on its own.
            this.CancelAsync();
        }

        private Exception m_Error;

        public Exception Error { get { return this.m_Error; } }
        #endregion

        #region INotifyPropertyChange members
        /// <summary>
        /// Generic event for PropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyname)
        {
            // Copying the delegate to a local keeps an unsubscribe between the null check and the
            // call from causing a NullReferenceException.
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }
        #endregion

        #region ICommandable
        /// <summary>
        /// not relevant here
        /// </summary>
        public CommandModel Command
        {
            get { return null; }
        }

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
        public BackgroundWorkerWorkItem()
        {
            // Each instance shares the same two command model objects from WorkItemCommands, with
            // Cancel listed before Start.
            this.m_commands = new CommandModel[] { WorkItemCommands.CancelCommandModel, WorkItemCommands.StartCommandModel };
            // Without this, CancelAsync throws InvalidOperationException, so Cancel depends on it.
            this.WorkerSupportsCancellation = true;
        }
        #endregion
    }
}
