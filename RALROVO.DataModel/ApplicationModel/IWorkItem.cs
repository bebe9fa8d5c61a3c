using System;
using System.ComponentModel;
using RALROVO.DataModel;

namespace RALROVO.ApplicationModel {
    /// <summary>
    /// Contract for a unit of work that reports its progress and state and can be started or cancelled.
    /// </summary>
    public interface IWorkItem : INotifyPropertyChanged, ICommandable {
        /// <summary>
        /// Current progress of the work.
        /// </summary>
        double Progress { get; }

        /// <summary>
        /// Current state of the work.
        /// </summary>
        WorkItemStatus WorkStatus { get; }

        /// <summary>
        /// Starts the work.
        /// </summary>
        void Start();

        /// <summary>
        /// Cancels the work.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Name of the work.
        /// </summary>
        string WorkItemName { get; }

        /// <summary>
        /// Description of the current state of the work.
        /// </summary>
        string WorkItemStateDescription { get; }

        /// <summary>
        /// Error raised by the work, if any.
        /// </summary>
        Exception Error { get; }
    }
}
