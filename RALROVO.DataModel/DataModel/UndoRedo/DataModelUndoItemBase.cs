/*
 * Undo item that records one change to a data model object and can reapply or revert it. For a
 * property change, SubTarget holds the PropertyInfo, OldState holds the old value, and NewState
 * holds the value read back from the target at construction; undo and redo write one of these back
 * through reflection. For a collection change, SubTarget is the collection and OldState holds its
 * NotifyCollectionChangedEventArgs. Redo replays Add and Remove, undo inverts them, and Move,
 * Replace and Reset change nothing. Subclasses finish their setup in InitializeRestCore, which
 * both constructors call after all four fields are set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using RALROVO.Core.UndoRedo;

namespace RALROVO.DataModel.UndoRedo
{
    /// <summary>
    /// Undo/Redo item for DataModel classes
    /// </summary>
    public class DataModelUndoItemBase : UndoItem
    {
        private object m_OldState;
        private object m_NewState;
        private object m_SubTarget;
        private object m_Target;

        public object OldState
        {
            get { return m_OldState; }
            private set
            {
                m_OldState = value;
            }
        }

        public object NewState
        {
            get { return m_NewState; }
            private set
            {
                m_NewState = value;
            }
        }

        public object SubTarget
        {
            get { return m_SubTarget; }
            private set
            {
                m_SubTarget = value;
            }
        }

        public object Target
        {
            get { return m_Target; }
            private set
            {
                m_Target = value;
            }
        }

        /// <summary>
        /// Base construction - taking target, subtarget, old State and new State
        /// </summary>
        /// <param name="target"></param>
        /// <param name="subTarget"></param>
        /// <param name="oldState"></param>
        /// <param name="newState"></param>
        public DataModelUndoItemBase(IDataModel target, object subTarget, object oldState, object newState)
            : base(null)
        {
            Target = target;
            SubTarget = subTarget;
            OldState = oldState;
            NewState = newState;

            InitializeRestCore();
        }

        /// <summary>
        /// Property constructor - used for single property undo/redo
        /// </summary>
        /// <param name="target"></param>
        /// <param name="propertyName"></param>
        /// <param name="oldValue"></param>
        public DataModelUndoItemBase(IDataModel target, string propertyName, object oldValue) 
            : base(target)
        {
            Target = target;
            // The property is looked up by name; an unknown name gives null, and the value read on
            // the next line then throws.
            SubTarget = target.GetType().GetProperty(propertyName);
            OldState = oldValue;
            // NewState is read from the property at this point, so the item must be created after
            // the setter has stored the new value.
            NewState = ((PropertyInfo)SubTarget).GetValue(target, null);

            InitializeRestCore(); 
        }

        /// <summary>
        /// Hook for subclasses, called last by both constructors once Target, SubTarget, OldState
        /// and NewState are set; it is empty here.
        /// </summary>
        protected virtual void InitializeRestCore()
        {
        }

        protected override void DoRedoCore()
        {
            // Property change: write the recorded new value back to the target.
            if (SubTarget is PropertyInfo)
            {
                ((PropertyInfo)SubTarget).SetValue(Target, NewState, null);
            }

            // handle collection undo/redo...
            // hack for stupid generic SubTargetes
            if (SubTarget.GetType().Name == typeof(DataModelCollection<IDataModel>).Name)
            {
                // The name test above compares the generic type name DataModelCollection`1, so it
                // matches a DataModelCollection of any element type, which is then used as an
                // IList.
                var sub = SubTarget as IList;
                // For collection changes, OldState holds the original change notification, and
                // NewState is not used.
                var oldState = OldState as NotifyCollectionChangedEventArgs;

                // Negative starting indexes, such as -1 when the event carried no position, are
                // clamped to 0.
                var newStartingIndex = oldState.NewStartingIndex < 0 ? 0 : oldState.NewStartingIndex;
                var oldStartingIndex = oldState.OldStartingIndex < 0 ? 0 : oldState.OldStartingIndex;

                switch (oldState.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        for (int i = 0; i < oldState.NewItems.Count; i++)
                        {
                            // Redo of an Add reinserts the items at consecutive positions from the
                            // original index; for example, two items added at 3 go back to
                            // positions 3 and 4.
                            sub.Insert(newStartingIndex + i, oldState.NewItems[i]);
                        }
                        break;
                    // Move, Replace and Reset are recorded but not replayed.
                    case NotifyCollectionChangedAction.Move:
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        for (int i = 0; i < oldState.OldItems.Count; i++)
                        {
                            // Removing at the same index each time removes a consecutive block,
                            // because later items shift down; for example, two items removed from
                            // 5 delete what sat at 5 and 6.
                            sub.RemoveAt(oldStartingIndex);
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        break;
                }
            }
        }

        protected override void DoUndoCore()
        {
            // Property change: restore the value held before the change.
            if (SubTarget is PropertyInfo)
            {
                ((PropertyInfo)SubTarget).SetValue(Target, OldState, null);
            }

            // handle collection undo/redo...
            // hack for stupid generic SubTargetes
            if (SubTarget.GetType().Name == typeof(DataModelCollection<IDataModel>).Name)
            {
                var sub = SubTarget as IList;
                var oldState = OldState as NotifyCollectionChangedEventArgs;

                var newStartingIndex = oldState.NewStartingIndex < 0 ? 0 : oldState.NewStartingIndex;
                var oldStartingIndex = oldState.OldStartingIndex < 0 ? 0 : oldState.OldStartingIndex;

                switch (oldState.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        for (int i = 0; i < oldState.NewItems.Count; i++)
                        {
                            // Undo of an Add removes as many items as were added, all at the start
                            // index, since each removal shifts the next item down.
                            sub.RemoveAt(newStartingIndex);
                        }
                        break;
                    case NotifyCollectionChangedAction.Move:
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        for (int i = 0; i < oldState.OldItems.Count; i++)
                        {
                            // Undo of a Remove puts the removed items back at their original
                            // positions, in order.
                            sub.Insert(oldStartingIndex + i, oldState.OldItems[i]);
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        break;
                }
            }
        }
    }
}
