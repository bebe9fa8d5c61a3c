namespace RALROVO.Core.UndoRedo
{
    /// <summary>
    /// One recorded change that an UndoManager can revert and apply again.
    /// </summary>
    public abstract class UndoItem
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="target">the object the change was made on; a derived item keeps what it needs to replay the change</param>
        protected UndoItem(object target)
        {
        }

        /// <summary>
        /// Reverts the change.
        /// </summary>
        protected abstract void DoUndoCore();

        /// <summary>
        /// Applies the change again.
        /// </summary>
        protected abstract void DoRedoCore();

        internal void Undo()
        {
            DoUndoCore();
        }

        internal void Redo()
        {
            DoRedoCore();
        }
    }
}
