using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;

namespace RALROVO.DataModel
{
    /// <summary>
    /// Common base of data models and view models: change notifications, activation state and the
    /// UI dispatcher, which is looked up only when asked for.
    /// </summary>
    public abstract class ActivableBase : IActivable
    {
        private readonly Thread m_CreatingThread = Thread.CurrentThread;

        /// <summary>
        /// Volatile, because worker loops poll IsActive while the UI thread deactivates.
        /// </summary>
        private volatile bool m_IsActive;

        /// <summary>
        /// Raised after a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Whether the object is active.
        /// </summary>
        public bool IsActive
        {
            get { return m_IsActive; }
        }

        /// <summary>
        /// The dispatcher of the UI thread: the application's, else the one running on the thread
        /// that created this object, else the calling thread's.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get { return UiThread.GetDispatcher(m_CreatingThread); }
        }

        /// <summary>
        /// Activates the object; does nothing when it is active already.
        /// </summary>
        public void Activate()
        {
            if (!m_IsActive)
            {
                m_IsActive = true;
                OnActivated();
                RaisePropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// Deactivates the object; does nothing when it is not active.
        /// </summary>
        public void Deactivate()
        {
            if (m_IsActive)
            {
                m_IsActive = false;
                OnDeactivated();
                RaisePropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// Called when the object has become active.
        /// </summary>
        protected virtual void OnActivated()
        {
        }

        /// <summary>
        /// Called when the object has stopped being active.
        /// </summary>
        protected virtual void OnDeactivated()
        {
        }

        /// <summary>
        /// Notifies that a property has changed, through OnPropertyChanged.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Raises PropertyChanged. Overrides that react to their own changes call the base.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
