/*
 * Provides two WPF routed commands, Start and Cancel, plus two shared CommandModel instances that
 * apply them to IWorkItem targets. The static constructor creates the command models. Each model's
 * Command property reads a routed command that is created lazily, with double-checked locking on
 * m_SyncRoot so only one instance of each exists. The start model is enabled and runs only for
 * NotStarted items, and the cancel model only for Running items. The work item classes here copy
 * both models into their Commands lists.
 */
using System.Windows.Input;
using RALROVO.DataModel;

namespace RALROVO.ApplicationModel {
    /// <summary>
    /// Startup/cancel commands for interacting with IWorkItem implementations via Commands.
    /// So, IWorkItems can be made available within UI objects as generic commands.
    /// </summary>
    public static class WorkItemCommands {
        /// <summary>
        /// An explicit static constructor runs before the first access to any static member.
        /// StartCommandModel and CancelCommandModel are therefore set by the time a work item
        /// constructor reads them. The routed commands are still not created until a model's
        /// Command is read.
        /// </summary>
        static WorkItemCommands() {
            StartCommandModel = new StartWorkItemCommand();
            CancelCommandModel = new CancelWorkItemCommand();
        }
        #region Fields

        /// <summary>
        /// Both lazy getters share this single lock object.
        /// </summary>
        private static object m_SyncRoot = new object();
        // Left without "= null": an initializer would make the static constructor load WPF even
        // where the routed commands are never used.
        private static RoutedUICommand m_Start;
        private static RoutedUICommand m_Cancel;
        #endregion

        #region Properties
        public static RoutedUICommand Start
        {
            get
            {
                // The outer check skips the lock once the command exists. The inner check stops
                // two threads that passed the outer check together from each creating a command.
                if (m_Start == null)
                {
                    lock (m_SyncRoot)
                    {
                        if (m_Start == null)
                        {
                            // The arguments are the display text, the command name and the owner
                            // type used by WPF routing.
                            m_Start = new RoutedUICommand("Start work", "StartWorkItem", typeof(WorkItemCommands));
                        }
                    }
                }
                return m_Start;
            }
        }

        public static RoutedUICommand Cancel
        {
            get
            {
                if (m_Cancel == null)
                {
                    lock (m_SyncRoot)
                    {
                        if (m_Cancel == null)
                        {
                            m_Cancel = new RoutedUICommand("Cancel work", "CancelWorkItem", typeof(WorkItemCommands));
                        }
                    }
                }
                return m_Cancel;
            }
        }
        #endregion
        #region Handlers

        /// <summary>
        /// These are public static fields. Work item constructors copy the references into their
        /// own arrays, so reassigning a field later leaves existing items unchanged.
        /// </summary>
        public static CommandModel StartCommandModel;
        public static CommandModel CancelCommandModel;
        #endregion

        #region Internal commands

        private class StartWorkItemCommand : CommandModel
        {
            #region Constructors
            public StartWorkItemCommand()
                : base(null)
            {
            }
            #endregion
            #region CommandModel implementation
            public override RoutedCommand Command
            {
                // Reading this property is what triggers the lazy creation of the routed command.
                get { return WorkItemCommands.Start; }
            }

            public override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e, ICommandable target)
            {
                IWorkItem workItem = target as IWorkItem;
                // CanExecute is only ever set to true. For targets that are not IWorkItem, or
                // items in any other status, it stays at its default of false.
                if ((workItem != null) && (workItem.WorkStatus == WorkItemStatus.NotStarted))
                {
                    e.CanExecute = true;
                }
            }

            public override void OnExecute(object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                IWorkItem workItem = target as IWorkItem;
                // The status is checked again because it can change between the CanExecute query
                // and execution.
                if ((workItem != null) && (workItem.WorkStatus == WorkItemStatus.NotStarted))
                {
                    workItem.Start();
                }
            }
            #endregion
        }

        private class CancelWorkItemCommand : CommandModel
        {
            #region Constructors
            public CancelWorkItemCommand()
                : base(null)
            {
            }
            #endregion
            #region CommandModel implementation
            public override RoutedCommand Command
            {
                get { return WorkItemCommands.Cancel; }
            }

            public override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e, ICommandable target)
            {
                IWorkItem workItem = target as IWorkItem;
                // Only Running enables cancel, so an item already Cancelling cannot be cancelled a
                // second time from the UI.
                if ((workItem != null) && (workItem.WorkStatus == WorkItemStatus.Running))
                {
                    e.CanExecute = true;
                }
            }

            public override void OnExecute(object sender, ExecutedRoutedEventArgs e, ICommandable target)
            {
                IWorkItem workItem = target as IWorkItem;
                if ((workItem != null) && (workItem.WorkStatus == WorkItemStatus.Running))
                {
                    workItem.Cancel();
                    // The status has just moved away from Running, for example to Cancelling in
                    // WorkItemBase. This asks the WPF CommandManager to re-query CanExecute so
                    // bound controls update at once.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
            #endregion
        }
        #endregion
    }
}
