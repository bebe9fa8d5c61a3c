using System.Windows.Threading;
using System.ComponentModel;

namespace RALROVO.DataModel
{
    /// <summary>
    /// Abstracts behaviour expectations on ViewModel objects.
    /// ViewModel traits are pretty basic and motivated by the complex scenarios used in RALROVO-PGM.
    /// So, collection views of registries are not considered an central construct of ViewModel.
    /// ViewModel traits are: change-notifications, activation/heartbeat state and support for 
    /// thread-boundaries within the MVVM-framework.
    /// </summary>
    public interface IViewModel: IActivable, INotifyPropertyChanged, ICommandable
    {
        /// <summary>
        /// The dispatcher assigned to the UI-thread.
        /// </summary>
        Dispatcher Dispatcher { get; }
    }
}
