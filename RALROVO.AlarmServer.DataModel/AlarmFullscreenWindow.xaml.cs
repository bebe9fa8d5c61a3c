/*
 * Shows a full-screen prompt for one alarm point and reports the user's choice through Result,
 * which each button handler sets before closing the window. The window binds to itself, so the
 * XAML bindings read its dependency properties. Setting AlarmPoint moves a PropertyChanged
 * subscription from the old point to the new one. That handler closes the window on its own once
 * the point's GenericState is no longer an unacknowledged active alarm, and OnClosed drops the
 * subscription again. When the window loads, it can also send a system command that wakes the
 * monitor.
 */
using System;
using System.Linq;
using System.Windows;
using RALROVO.Controls.Wpf;
using RALROVO.AlarmServer.DataModel.Data;
using System.Runtime.InteropServices;

namespace RALROVO.AlarmServer.DataModel
{
    /// <summary>
    /// Interaction logic for AlarmFullscreenWindow.xaml
    /// </summary>
    public partial class AlarmFullscreenWindow : Window
    {
        private const uint SC_MONITORPOWER = 0xF170;      //WM_SYSCOMMAND command that sets the power state of the monitor
        private const uint WM_SYSCOMMAND = 0x112;         //windows message carrying a system command
        private const int MONITOR_ON = -1;                //apply this in order to wake up from the standby mode
        private const int MONITOR_OFF = 2;                //power off the monitor 
        private const int MONITOR_STANDBY = 1;            //set the monitor on standby
        /// <summary>
        /// Registered with a change callback so the PropertyChanged subscription follows whatever
        /// value is set; with no default in the metadata, the property starts as null.
        /// </summary>
        public static readonly DependencyProperty AlarmPointProperty = DependencyProperty.Register(
            "AlarmPoint", typeof(AlarmPoint), typeof(AlarmFullscreenWindow), new PropertyMetadata(alarmPoint_DependencyPropertyChanged));
        /// <summary>
        /// Unknown stays in place when the window closes in any way other than the five buttons,
        /// for example through ThreadSafeClose after the alarm changes state.
        /// </summary>
        public static readonly DependencyProperty ResultProperty = DependencyProperty.Register(
            "Result", typeof(AlarmFullscreenWindowResult), typeof(AlarmFullscreenWindow), new UIPropertyMetadata(AlarmFullscreenWindowResult.Unknown));
        /// <summary>
        /// Defaults to TenMinutes; the postpone button sets only Result, so the caller reads the
        /// chosen length from here.
        /// </summary>
        public static readonly DependencyProperty SelectedPostponeTimeProperty = DependencyProperty.Register(
            "SelectedPostponeTime", typeof(PostponeTime), typeof(AlarmFullscreenWindow), new UIPropertyMetadata(PostponeTime.TenMinutes));
        public static readonly DependencyProperty HideAckButtonsProperty = DependencyProperty.Register(
            "HideAckButtons", typeof(bool), typeof(AlarmFullscreenWindow), new UIPropertyMetadata(false));
        /// <summary>
        /// Defaults to true, so Window_Loaded sends the wake-up command unless the caller sets this
        /// to false before the window loads.
        /// </summary>
        public static readonly DependencyProperty WakeUpMonitorProperty = DependencyProperty.Register(
            "WakeUpMonitor", typeof(bool), typeof(AlarmFullscreenWindow), new UIPropertyMetadata(true));

        /// <summary>
        /// Function that wakes up monitor by sending message 
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
      
        public AlarmPoint AlarmPoint
        {
            get
            {
                return (AlarmPoint)GetValue(AlarmPointProperty);
            }
            set
            {
                SetValue(AlarmPointProperty, value);
            }
        }

        /// <summary>
        /// A replaced alarm point is unsubscribed before the new one is subscribed.
        /// </summary>
        private static void alarmPoint_DependencyPropertyChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered on this type, so the sender is the window whose
            // AlarmPoint changed.
            AlarmFullscreenWindow window = sender as AlarmFullscreenWindow;
            // The type tests also skip null: the first assignment has a null OldValue, and
            // clearing the property has a null NewValue.
            if (e.OldValue is AlarmPoint)
                (e.OldValue as AlarmPoint).PropertyChanged -= window.alarmPoint_PropertyChanged;
            if (e.NewValue is AlarmPoint)
                (e.NewValue as AlarmPoint).PropertyChanged += window.alarmPoint_PropertyChanged;
        }

        /// <summary>
        /// Unsubscribing here stops a closed window from reacting to later state changes, and the
        /// alarm point no longer holds a reference to the window through its handler.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (AlarmPoint != null)
                AlarmPoint.PropertyChanged -= alarmPoint_PropertyChanged;
        }

        private void alarmPoint_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes to other properties of the alarm point are ignored.
            if (e.PropertyName == "GenericState")
            {
                AlarmPoint alarmPoint = sender as AlarmPoint;
                // The condition reduces to "not active, or acknowledged". With IsActive true and
                // IsAcknowledged false the window stays open; every other combination closes it.
                if (!alarmPoint.GenericState.IsActive || (alarmPoint.GenericState.IsActive && alarmPoint.GenericState.IsAcknowledged))
                {
                    // Goes through the dispatcher because the alarm point may raise
                    // PropertyChanged on a thread other than the window's.
                    ThreadSafeClose();
                }
            }
        }

        public AlarmFullscreenWindowResult Result
        {
            get
            {
                return (AlarmFullscreenWindowResult)GetValue(ResultProperty);
            }
            set
            {
                SetValue(ResultProperty, value);
            }
        }

        public PostponeTime SelectedPostponeTime
        {
            get
            {
                return (PostponeTime)GetValue(SelectedPostponeTimeProperty);
            }
            set
            {
                SetValue(SelectedPostponeTimeProperty, value);
            }
        }

        public bool HideAckButtons
        {
            get
            {
                return (bool)GetValue(HideAckButtonsProperty);
            }
            set
            {
                SetValue(HideAckButtonsProperty, value);
            }
        }

        public bool WakeUpMonitor
        {
            get
            {
                return (bool)GetValue(WakeUpMonitorProperty);
            }
            set
            {
                SetValue(WakeUpMonitorProperty, value);
            }
        }

        public AlarmFullscreenWindow()
        {
            // DataContext is set before InitializeComponent, so the bindings built from XAML
            // resolve against this window from the start.
            DataContext = this;
            InitializeComponent();
        }

        private void AcknowledgeButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Result is set before Close so that a caller waiting on ShowDialog or Closed reads
            // the choice.
            Result = AlarmFullscreenWindowResult.Acknowledge;
            Close();
        }

        private void AcknowledgeAllButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Result = AlarmFullscreenWindowResult.AcknowledgeAll;
            Close();
        }

        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Result = AlarmFullscreenWindowResult.Cancel;
            Close();
        }

        private void CancelAllButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Result = AlarmFullscreenWindowResult.CancelAll;
            Close();
        }


        private void PostponeAcknowledgementButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Result = AlarmFullscreenWindowResult.Postpone;
            Close();
        }

        /// <summary>
        /// Dispatcher.Invoke runs Close synchronously on the window's thread and blocks the caller
        /// until it finishes; from the UI thread it runs directly. Result is left unchanged.
        /// </summary>
        public void ThreadSafeClose()
        {
            this.Dispatcher.Invoke(() =>
            {
                Close();
            });
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (WakeUpMonitor)
            {
                // The native handle exists once the window is loaded; MONITOR_ON as the lParam of
                // SC_MONITORPOWER asks Windows to power the display back on.
                SendMessage(new System.Windows.Interop.WindowInteropHelper(this).Handle, WM_SYSCOMMAND, (IntPtr)SC_MONITORPOWER, (IntPtr)MONITOR_ON);
            }
        }
    }
}
