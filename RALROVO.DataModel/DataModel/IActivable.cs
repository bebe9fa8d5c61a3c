using System.ComponentModel;

namespace RALROVO.DataModel
{
    /// <summary>
    /// Basic interface to abstract the concept of separating informative/non executable/non read-write properties and more
    /// </summary>
    public interface IActivable : INotifyPropertyChanged
    {
        /// <summary>
        /// Activates the object
        /// </summary>
        void Activate();

        /// <summary>
        /// Deactivates the object
        /// </summary>
        void Deactivate();
        
        /// <summary>
        /// Whether the object is or is not active.
        /// </summary>
        bool IsActive { get; }
    }
}
