using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace RALROVO.DataModel
{
    /// <summary>
    /// Access to the UI thread for the data and view models. WPF is touched only in the methods
    /// that need it, so models that never ask for the UI thread run where WPF is absent.
    /// </summary>
    internal static class UiThread
    {
        /// <summary>
        /// Whether the WPF framework can be loaded in this process.
        /// </summary>
        private static readonly bool s_HasWpf = Type.GetType("System.Windows.Application, PresentationFramework", false) != null;

        /// <summary>
        /// The dispatcher of the application's UI thread; without an application, the dispatcher
        /// running on the owner thread, else the calling thread's.
        /// </summary>
        /// <param name="owner">thread that created the model</param>
        internal static Dispatcher GetDispatcher(Thread owner)
        {
            Application application = Application.Current;
            if (application != null)
            {
                return application.Dispatcher;
            }
            return Dispatcher.FromThread(owner) ?? Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Runs the action on the application's UI thread and waits for it. It runs on the calling
        /// thread when that is the UI thread, or when there is no application.
        /// </summary>
        internal static void Invoke(Action action)
        {
            if (s_HasWpf)
            {
                InvokeOnApplicationThread(action);
            }
            else
            {
                action();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InvokeOnApplicationThread(Action action)
        {
            Application application = Application.Current;
            if (application != null && !application.Dispatcher.CheckAccess())
            {
                application.Dispatcher.Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
