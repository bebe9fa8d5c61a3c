using System.Collections.Generic;
using System.ComponentModel;
using RALROVO.DataModel;

namespace RALROVO.ApplicationModel {
    /// <summary>
    /// Work-item composed of other work-items.
    /// </summary>
    public interface IComposableWorkItem : IWorkItem, INotifyPropertyChanged, ICommandable {
        /// <summary>
        /// The work-items this one is composed of.
        /// </summary>
        IEnumerable<IWorkItem> SubItems { get; }
    }
}
