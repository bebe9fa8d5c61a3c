using System.Windows.Input;

namespace RALROVO.DataModel
{
    /// <summary>
    /// A routed command together with the logic that runs it against an ICommandable target.
    /// </summary>
    public abstract class CommandModel
    {
        /// <summary>
        /// The view model this model was made for; null for a model shared by several targets.
        /// </summary>
        private readonly ViewModelBase m_Target;

        /// <summary>
        /// Model shared by several targets.
        /// </summary>
        protected CommandModel()
        {
        }

        /// <summary>
        /// Model made for one view model, or shared when target is null.
        /// </summary>
        /// <param name="target">the view model the command runs against</param>
        protected CommandModel(ViewModelBase target)
        {
            m_Target = target;
        }

        /// <summary>
        /// The routed command this model handles.
        /// </summary>
        public abstract RoutedCommand Command { get; }

        /// <summary>
        /// Sets e.CanExecute for the target; leaves it as it is by default.
        /// </summary>
        public virtual void OnCanExecute(object sender, CanExecuteRoutedEventArgs e, ICommandable target)
        {
        }

        /// <summary>
        /// Runs the command against the target; does nothing by default.
        /// </summary>
        public virtual void OnExecute(object sender, ExecutedRoutedEventArgs e, ICommandable target)
        {
        }

        /// <summary>
        /// Binding that runs this model against the view model it was made for, or, for a shared
        /// model, against the given target (the object whose Commands list it).
        /// </summary>
        public CommandBinding CreateCommandBinding(ICommandable target)
        {
            ICommandable commandTarget = m_Target ?? target;
            return new CommandBinding(Command,
                (sender, e) => OnExecute(sender, e, commandTarget),
                (sender, e) => OnCanExecute(sender, e, commandTarget));
        }
    }
}
