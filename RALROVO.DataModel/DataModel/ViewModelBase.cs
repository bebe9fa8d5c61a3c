using System.Collections.Generic;

namespace RALROVO.DataModel
{
    /// <summary>
    /// Base of view models: change notifications, activation, the UI dispatcher and the command
    /// models the view binds. A view binds each of the Commands with
    /// CommandModel.CreateCommandBinding(viewModel).
    /// </summary>
    public abstract class ViewModelBase : ActivableBase, IViewModel
    {
        /// <summary>
        /// Command models this view model offers, set by the derived class.
        /// </summary>
        public virtual IEnumerable<CommandModel> Commands { get; protected set; }
    }
}
