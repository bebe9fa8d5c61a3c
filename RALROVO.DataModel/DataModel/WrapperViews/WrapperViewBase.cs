using System.ComponentModel;

namespace RALROVO.DataModel.WrapperViews
{
    /// <summary>
    /// View model that wraps one item and follows its change notifications.
    /// </summary>
    public abstract class WrapperViewBase : ViewModelBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="wrappedItem">the wrapped item; its PropertyChanged, if any, is followed</param>
        protected WrapperViewBase(object wrappedItem)
        {
            INotifyPropertyChanged notifier = wrappedItem as INotifyPropertyChanged;
            if (notifier != null)
            {
                notifier.PropertyChanged += (sender, e) => OnWrappedItemPropertyChanged(e.PropertyName);
            }
        }

        /// <summary>
        /// Called when a property of the wrapped item has changed; does nothing by default.
        /// </summary>
        protected virtual void OnWrappedItemPropertyChanged(string propertyName)
        {
        }
    }
}
