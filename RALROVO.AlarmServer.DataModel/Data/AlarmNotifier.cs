/*
 * Watches alarm points for updates and shows the ones that need attention, one at a time, in a
 * fullscreen window. An update is queued only while the notifier is started and only if the point
 * is active, unacknowledged and carries no acknowledge or reset command. A background thread wakes
 * every RefreshPeriod milliseconds and does three things: it moves postponed points whose time has
 * come back into the queue, it drops queued points that have since become inactive or
 * acknowledged, and, if no window is open, it shows the oldest queued point through the
 * dispatcher. When the window closes, its handler applies the user's choice and clears the
 * open-window flag, which lets the loop show the next point. The active and postponed lists are
 * shared by the event handlers, the update thread and the close handler, so each is guarded by its
 * own SyncRoot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Threading;
using RALROVO.AlarmServer.Browser;
using RALROVO.DataModel;

namespace RALROVO.AlarmServer.DataModel.Data
{
    public class AlarmNotifier : DataModelBase, IDisposable
    {
        private const string UPDATE_THREAD_NAME = "AlarmNotifier - refresh thread";
        /// <summary>
        /// Milliseconds the update loop sleeps between passes.
        /// </summary>
        private const int DEFAULT_REFRESH_PERIOD = 500;

        private AlarmServerConfiguration m_AlarmServerConfiguration;
        /// <summary>
        /// Points the user chose to postpone. Each one carries a next raise time that
        /// CheckPosponedAlarmPoints compares against UTC now.
        /// </summary>
        private List<PostponedAlarmPoint> m_PostponedAlarmPoints = new List<PostponedAlarmPoint>();
        /// <summary>
        /// Queue of points waiting to be shown, oldest first. Nothing checks for duplicates, so a
        /// point that gets several qualifying updates is queued once per update.
        /// </summary>
        private List<AlarmPoint> m_ActiveAlarmPoints = new List<AlarmPoint>();
        private Thread m_UpdateThread;
        private int m_RefreshPeriod = DEFAULT_REFRESH_PERIOD;
        /// <summary>
        /// True from the moment a window is requested until its Closed handler runs. The loop does
        /// not dequeue while this is set, so at most one window is open at a time.
        /// </summary>
        private bool m_IsNotificationWindowActive;

        /// <summary>
        /// A new value is picked up at the loop's next Thread.Sleep call.
        /// </summary>
        public int RefreshPeriod
        {
            get { return m_RefreshPeriod; }
            set
            {
                var oldValue = m_RefreshPeriod;
                m_RefreshPeriod = value;
                RaisePropertyChanged("RefreshPeriod", oldValue);
            }
        }

        public List<PostponedAlarmPoint> PostponedAlarmPoints
        {
            get { return m_PostponedAlarmPoints; }
            private set { m_PostponedAlarmPoints = value; }
        }

        public List<AlarmPoint> ActiveAlarmPoints
        {
            get { return m_ActiveAlarmPoints; }
            private set { m_ActiveAlarmPoints = value; }
        }

        public AlarmServerConfiguration AlarmServerConfiguration
        {
            get { return m_AlarmServerConfiguration; }
            private set { m_AlarmServerConfiguration = value; }
        }

        public bool IsNotificationWindowActive
        {
            get { return m_IsNotificationWindowActive; }
            private set { m_IsNotificationWindowActive = value; }
        }

        /// <summary>
        /// Subscribes to updates from every configured point right away. Those updates are ignored
        /// until Start, because EnqueueAlarmPoint returns early while the notifier is inactive.
        /// </summary>
        public AlarmNotifier(AlarmServerConfiguration alarmServerConfiguration)
        {
            AlarmServerConfiguration = alarmServerConfiguration;
            RegisterAlarmPoints(AlarmServerConfiguration.AlarmPoints);
        }

        /// <summary>
        /// A new Thread object is built on every Start, because a Thread instance can only be
        /// started once. It is a background thread, so it does not keep the process alive.
        /// </summary>
        private void InitializeUpdateThread()
        {
            m_UpdateThread = new Thread(updateThread_DoWork);
            m_UpdateThread.Name = UPDATE_THREAD_NAME;
            m_UpdateThread.IsBackground = true;
        }

        private void RegisterAlarmPoints(IList<AlarmPoint> alarmPoints)
        {
            foreach (var alarmPoint in alarmPoints)
            {
                alarmPoint.AlarmPointUpdatedEvent += AlarmPointUpdatedEvent;
            }
        }

        /// <summary>
        /// Detaching only works if the same point instances that were registered are passed in.
        /// </summary>
        public void UnregisterAlarmPoints(IList<AlarmPoint> alarmPoints)
        {
            foreach (var alarmPoint in alarmPoints)
            {
                alarmPoint.AlarmPointUpdatedEvent -= AlarmPointUpdatedEvent;
            }
        }

        private void AlarmPointUpdatedEvent(object sender, AlarmPointUpdatedEventArgs e)
        {
            EnqueueAlarmPoint(e.AlarmPoint);
        }

        /// <summary>
        /// A point is queued only when all three conditions hold. For example, a point that is
        /// active and unacknowledged but carries a Reset command is skipped.
        /// </summary>
        private void EnqueueAlarmPoint(AlarmPoint alarmPoint)
        {
            if (!IsActive)
                return;

            if (alarmPoint.GenericState.IsActive && !(alarmPoint.GenericState.IsAcknowledged) && alarmPoint.Command_IsNoCommand)
            {
                lock (((ICollection)ActiveAlarmPoints).SyncRoot)
                {
                    ActiveAlarmPoints.Add(alarmPoint);
                }
            }
        }

        /// <summary>
        /// Takes the head of the queue, or returns null when the queue is empty.
        /// </summary>
        private AlarmPoint DequeueAlarmPoint()
        {
            AlarmPoint result = null;

            lock (((ICollection)ActiveAlarmPoints).SyncRoot)
            {
                if (ActiveAlarmPoints.Count > 0)
                {
                    result = ActiveAlarmPoints[0];
                    ActiveAlarmPoints.RemoveAt(0);
                }
            }

            return result;
        }

        /// <summary>
        /// The loop walks backwards, so RemoveAt never shifts an entry that has not been visited
        /// yet.
        /// </summary>
        private void CleanActiveAlarmPoints()
        {
            lock (((ICollection)ActiveAlarmPoints).SyncRoot)
            {
                for (var i = ActiveAlarmPoints.Count - 1; i >= 0; i--)
                {
                    if (!ActiveAlarmPoints[i].GenericState.IsActive || ActiveAlarmPoints[i].GenericState.IsAcknowledged)
                    {
                        ActiveAlarmPoints.RemoveAt(i);
                    }
                }
            }
        }

        private void PostponeAlarmPoint(AlarmPoint alarmPoint, PostponeTime postponeTime)
        {
            lock (((ICollection)PostponedAlarmPoints).SyncRoot)
            {
                PostponedAlarmPoints.Add(new PostponedAlarmPoint(alarmPoint, postponeTime));
            }
        }

        /// <summary>
        /// Runs under the postponed-list lock and calls EnqueueAlarmPoint, which takes the
        /// active-list lock. The lock order is therefore postponed, then active. A due point is
        /// removed from the postponed list even if it no longer qualifies for the queue.
        /// </summary>
        private void CheckPosponedAlarmPoints()
        {
            lock (((ICollection)PostponedAlarmPoints).SyncRoot)
            {
                for (var i = PostponedAlarmPoints.Count - 1; i >= 0; i--)
                {
                    if (PostponedAlarmPoints[i].NextRaiseTime <= DateTime.UtcNow)
                    {
                        EnqueueAlarmPoint(PostponedAlarmPoints[i].AlarmPoint);
                        PostponedAlarmPoints.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the two locks one after the other, never nested, so it cannot invert the lock
        /// order used in CheckPosponedAlarmPoints. Nothing is acknowledged here.
        /// </summary>
        private void CancelAll()
        {
            lock (((ICollection)ActiveAlarmPoints).SyncRoot)
            {
                ActiveAlarmPoints.Clear();
            }

            lock (((ICollection)PostponedAlarmPoints).SyncRoot)
            {
                PostponedAlarmPoints.Clear();
            }
        }

        /// <summary>
        /// Activate must run before the thread starts, because the loop runs only while IsActive is
        /// true.
        /// </summary>
        public void Start()
        {
            if (IsActive)
                return;
            Activate();

            InitializeUpdateThread();
            m_UpdateThread.Start();
        }

        /// <summary>
        /// Only clears IsActive. The thread exits after its current sleep, is not joined, and any
        /// window that is already open stays open.
        /// </summary>
        public void Stop()
        {
            if (!IsActive)
                return;
            Deactivate();
        }

        private void updateThread_DoWork()
        {
            while (IsActive)
            {
                CheckPosponedAlarmPoints();
                CleanActiveAlarmPoints();
                if (!IsNotificationWindowActive)
                {
                    var alarmPoint = DequeueAlarmPoint();
                    // Command and RecordFlags are checked again at display time, because the point
                    // may have changed while it was queued. This check needs Command to equal None
                    // exactly, while queuing only looks at the Acknowledge and Reset bits.
                    if (alarmPoint != null && alarmPoint.Command == Shared.Data.AlarmCommand.None && alarmPoint.RecordFlags != Shared.Data.RecordFlags.Disabled)
                    {
                        ShowNotificationWindow(alarmPoint);
                    }
                }

                Thread.Sleep(RefreshPeriod);
            }
        }

        private void ShowNotificationWindow(AlarmPoint alarmPoint)
        {
            // The flag is set before Invoke, so the next pass of the loop cannot open a second
            // window. Invoke blocks the update thread until the window has been created and Show
            // has returned.
            IsNotificationWindowActive = true;

            Dispatcher.Invoke(new Action(() =>
            {
                var alarmFullScreenWindow = new AlarmFullscreenWindow();
                alarmFullScreenWindow.Closed += alarmFullScreenWindow_Closed;
                alarmFullScreenWindow.AlarmPoint = alarmPoint;

                // The settings from AppConfig are applied only when it reports no error. Otherwise
                // the window keeps its own defaults.
                if (RALROVO.AlarmServer.Browser.AppConfig.Current.Error == false)
                {
                    alarmFullScreenWindow.HideAckButtons = RALROVO.AlarmServer.Browser.AppConfig.Current.AlarmFullscreenWindowSettings.HideAckButtons;
                    alarmFullScreenWindow.WakeUpMonitor = RALROVO.AlarmServer.Browser.AppConfig.Current.AlarmFullscreenWindowSettings.WakeUpMonitor;
                }

                alarmFullScreenWindow.Show();
            }));
        }

        /// <summary>
        /// Any result that is not listed in the switch only clears the flag. The flag is cleared
        /// last, so the loop cannot dequeue the next point until the user's choice has been
        /// applied.
        /// </summary>
        private void alarmFullScreenWindow_Closed(object sender, EventArgs e)
        {
            var window = sender as AlarmFullscreenWindow;

            switch (window.Result)
            {
                case AlarmFullscreenWindowResult.Acknowledge:
                    AlarmServerConfiguration.AcknowledgeAlarmPoint(window.AlarmPoint);
                    break;

                case AlarmFullscreenWindowResult.AcknowledgeAll:
                    AlarmServerConfiguration.AcknowledgeAll();
                    break;

                case AlarmFullscreenWindowResult.CancelAll:
                    CancelAll();
                    break;

                case AlarmFullscreenWindowResult.Postpone:
                    PostponeAlarmPoint(window.AlarmPoint, window.SelectedPostponeTime);
                    break;
            }

            IsNotificationWindowActive = false;
        }

        /// <summary>
        /// Stops the loop and clears both lists without taking their locks.
        /// </summary>
        public void Dispose()
        {
            Stop();

            PostponedAlarmPoints.Clear();
            ActiveAlarmPoints.Clear();
        }
    }
}
