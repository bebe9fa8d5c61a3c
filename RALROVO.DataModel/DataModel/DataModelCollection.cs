using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace RALROVO.DataModel
{
    /// <summary>
    /// Collection held by a data model whose additions and removals are changes of that model,
    /// undoable when the model's class is marked [Undoable].
    /// </summary>
    public class DataModelCollection<T> : ObservableCollection<T>
    {
        private readonly DataModelBase m_Owner;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">the data model the collection belongs to</param>
        public DataModelCollection(DataModelBase owner)
        {
            m_Owner = owner;
        }

        /// <summary>
        /// Records the change on the owner (see DataModelBase.OnDataModelChange), then raises it.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            m_Owner.OnDataModelChange(undoable => undoable.GetUndoItemFor(m_Owner, this, e, null));
            base.OnCollectionChanged(e);
        }
    }
}
