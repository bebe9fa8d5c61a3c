using System.Windows.Threading;
using System.ComponentModel;
using RALROVO.Core.UndoRedo;

namespace RALROVO.DataModel
{
    /// <summary>
    /// Defines the common expectations on data-model appearance of domain entities.
    /// Inherits model based notifications and activation state.
    /// </summary>
    public interface IDataModel: IActivable, INotifyPropertyChanged
    {
        /// <summary>
        /// The context within which the domain object works.
        /// </summary>
        IDataModelContext Context { get; set; }
        
        /// <summary>
        /// The dispatcher assigned to the UI-thread.
        /// Clients can dispatch change-requests onto this dispatcher to cause the call to happen
        /// within the UI-thread.
        /// </summary>
        Dispatcher Dispatcher { get; }
    }

    /// <summary>
    /// The context within which the domain object work.
    /// The domain object calls this context to perform undo-aware actions. So the actions performed on the domain 
    /// object are reproducible.
    /// </summary>
    public interface IDataModelContext
    {
        /// <summary>
        /// A reference on the undo/redo engine
        /// </summary>
        UndoManager UndoManager { get; }

        /// <summary>
        /// Applies a new transaction on the undo/redo engine.
        /// </summary>
        void PushTransaction();

        /// <summary>
        /// Pops the transaction out of the undo/redo engine.
        /// </summary>
        void PopTransaction();

        /// <summary>
        /// The current transaction identifier.
        /// </summary>
        long TransactionId {get;}

        /// <summary>
        /// Whether the undo-redo engine can be changed.
        /// </summary>
        bool CanChangeUndoManager{get;}
        
        /// <summary>
        /// Notifies the model-server about a model-change.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="changeId"></param>
        void OnDataModelChange(IDataModel obj, long changeId);
    }
}
