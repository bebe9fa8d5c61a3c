namespace RALROVO.ApplicationModel {
    /// <summary>
    /// Possible states for arbitrary work-items.
    /// </summary>
    public enum WorkItemStatus: int {
        NotStarted = 0,
        Running = 1,
        Cancelled = 2,
        /// <summary>
        /// The numeric values do not follow lifecycle order; compare states by equality only.
        /// </summary>
        Cancelling = 3,
        Finished = 4,
        FinishedWithError = 5,
        /// <summary>
        /// Names the alarm server's status views use: QueuedForStart is NotStarted and Error is
        /// FinishedWithError. QueuedForCancelling has a value of its own, since those views list it
        /// beside Cancelling; the work items here never take it.
        /// </summary>
        QueuedForStart = NotStarted,
        QueuedForCancelling = 6,
        Error = FinishedWithError,
    }
}
