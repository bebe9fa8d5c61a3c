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
    }
}
