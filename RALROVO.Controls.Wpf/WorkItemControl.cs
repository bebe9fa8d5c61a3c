/*
 * Displays one work item with a templated control and reports its status changes on the UI thread.
 * Assigning WorkItem moves the PropertyChanged subscription from the old item to the new one and
 * starts the new item. A WorkStatus change is queued to the dispatcher, which copies the current
 * status into the read-only WorkItemStatus and then raises WorkItemStatusChanged.
 */
using RALROVO.ApplicationModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RALROVO.Controls.Wpf
{
    public class WorkItemControl : Control
    {
        #region Ctor
        static WorkItemControl()
        {
            // Points the default style key at this type, so the control's look comes from its
            // theme style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WorkItemControl), new FrameworkPropertyMetadata(typeof(WorkItemControl)));
        }
        #endregion
        #region Dependency Properties

        /// <summary>
        /// The old and new values are cast to INotifyPropertyChanged, so each assigned work item
        /// has to raise PropertyChanged.
        /// </summary>
        public static readonly DependencyProperty WorkItemProperty =
            DependencyProperty.Register("WorkItem", typeof(IWorkItem), typeof(WorkItemControl), new PropertyMetadata(
                (sender, e) =>
                {
                    WorkItemControl workItemControl = sender as WorkItemControl;
                    if (e.OldValue != null)
                    {
                        (e.OldValue as INotifyPropertyChanged).PropertyChanged -= workItemControl.WorkItem_PropertyChanged;
                    }
                    // Assigning an item starts it immediately, after the handler is attached, so
                    // its first status change is observed.
                    if (e.NewValue != null)
                    {
                        (e.NewValue as INotifyPropertyChanged).PropertyChanged += workItemControl.WorkItem_PropertyChanged;
                        (e.NewValue as IWorkItem).Start();
                    }
                }));

        public static readonly DependencyProperty WorkItemTemplateProperty =
          DependencyProperty.Register("WorkItemTemplate", typeof(System.Windows.DataTemplate), typeof(WorkItemControl));

        public static readonly DependencyPropertyKey WorkItemStatusPropertyKey =
            DependencyProperty.RegisterReadOnly("WorkItemStatus", typeof(WorkItemStatus), typeof(WorkItemControl), new PropertyMetadata());


        public IWorkItem WorkItem
        {
            get { return (IWorkItem)GetValue(WorkItemProperty); }
            set { SetValue(WorkItemProperty, value); }
        }

        public System.Windows.DataTemplate WorkItemTemplate
        {
            get { return (System.Windows.DataTemplate)GetValue(WorkItemTemplateProperty); }
            set { SetValue(WorkItemTemplateProperty, value); }
        }

        /// <summary>
        /// Get the <seealso cref="WorkItemStatus"/>.<para>Read-Only</para>
        /// </summary>
        public WorkItemStatus WorkItemStatus
        {
            get { return (WorkItemStatus)GetValue(WorkItemStatusPropertyKey.DependencyProperty); }
            private set { SetValue(WorkItemStatusPropertyKey, value); }
        }

        public event EventHandler WorkItemStatusChanged;
        #endregion

        #region Private Methods

        void WorkItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WorkStatus")
            {
                // PropertyChanged may be raised off the UI thread, so the update is queued to the
                // dispatcher before touching dependency properties.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                   {
                       // Reads the status when the queued action runs, not when the change was
                       // raised. Two quick changes can therefore both report the latest status.
                       WorkItemStatus = this.WorkItem.WorkStatus;
                       if (WorkItemStatusChanged != null)
                       {
                           WorkItemStatusChanged(this, EventArgs.Empty);
                       }
                   }));

            }
        }



        #endregion
    }
}
