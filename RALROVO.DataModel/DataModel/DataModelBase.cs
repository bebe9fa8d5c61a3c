using System;
using System.Reflection;
using RALROVO.DataModel.UndoRedo;

namespace RALROVO.DataModel
{
    /// <summary>
    /// Base of domain data models. A change notified with its old value is a model change: the
    /// context is told of it, and for a class marked [Undoable] it is recorded in the context's
    /// undo manager.
    /// </summary>
    public abstract class DataModelBase : ActivableBase, IDataModel
    {
        private IDataModelContext m_Context;

        /// <summary>
        /// The context within which the data model works; null until one is set.
        /// </summary>
        public virtual IDataModelContext Context
        {
            get { return m_Context; }
            set { m_Context = value; }
        }

        /// <summary>
        /// Notifies a change of an undoable property: records it as a model change (see
        /// OnDataModelChange), then raises PropertyChanged. The property already holds its new value.
        /// </summary>
        /// <param name="propertyName">the changed public property</param>
        /// <param name="oldValue">its value before the change</param>
        protected void RaisePropertyChanged(string propertyName, object oldValue)
        {
            OnDataModelChange(undoable => undoable.GetUndoItemFor(this, propertyName, oldValue));
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Records a change of this data model. When the class is marked [Undoable] and the context
        /// can change its undo manager (not during undo or redo), the undo item is added to it; then
        /// the context is told of the change. Without a context nothing is recorded.
        /// </summary>
        /// <param name="createUndoItem">creates the undo item from the class's UndoableAttribute</param>
        internal void OnDataModelChange(Func<UndoableAttribute, DataModelUndoItemBase> createUndoItem)
        {
            IDataModelContext context = Context;
            if (context != null)
            {
                UndoableAttribute undoable = GetType().GetCustomAttribute<UndoableAttribute>(false);
                if (undoable != null && context.CanChangeUndoManager)
                {
                    context.UndoManager.Add(createUndoItem(undoable));
                }
                context.OnDataModelChange(this, context.TransactionId);
            }
        }
    }
}
