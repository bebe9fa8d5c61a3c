/*
 * Shows a single work item in a dialog and closes with a result that reflects its outcome. The
 * work item is handed to the XAML's WorkItemControl, which raises WorkItemStatusChanged on the UI
 * thread. When the status is Finished and CloseWhenFinished is set, the dialog closes by itself;
 * otherwise the user closes it with Continue or Cancel. The dialog result is true only when the
 * item has no Error.
 */
using RALROVO.ApplicationModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RALROVO.Controls.Wpf
{
    /// <summary>
    /// Interaction logic for ProgressDialogV2.xaml
    /// </summary>
    public partial class ProgressDialogV2 : IconlessWindow
    {
        #region Ctor

        public ProgressDialogV2(IWorkItem workItem)
        {
            InitializeComponent();
            this.DataContext = this;

            this.WorkItem = workItem;
            // Status changes reach the dialog through the embedded control, not from the work item
            // directly.
            WorkItemControl.WorkItemStatusChanged += WorkItemControl_WorkItemStatusChanged;
        }
        #endregion

        #region Dependency Properties

        /// <summary>
        /// Whenever the template changes, it is copied to the embedded WorkItemControl, so a
        /// template set after construction still takes effect.
        /// </summary>
        public static readonly DependencyProperty WorkerItemTemplateProperty =
            DependencyProperty.Register("WorkerItemTemplate", typeof(System.Windows.DataTemplate), typeof(ProgressDialogV2), new PropertyMetadata(
                (sender, e) =>
                {
                    ProgressDialogV2 dialog = sender as ProgressDialogV2;
                    if (dialog != null)
                    {
                        dialog.WorkItemControl.WorkItemTemplate = dialog.WorkerItemTemplate;
                    }
                }));

        private static readonly DependencyPropertyKey WorkItemPropertyKey =
            DependencyProperty.RegisterReadOnly("WorkItem", typeof(IWorkItem), typeof(ProgressDialogV2), new UIPropertyMetadata(null));

        public static readonly DependencyProperty WorkItemProperty = WorkItemPropertyKey.DependencyProperty;

        public static readonly DependencyProperty CloseWhenFinishedProperty =
            DependencyProperty.Register("CloseWhenFinished", typeof(bool), typeof(ProgressDialogV2), new UIPropertyMetadata(false));

        public System.Windows.DataTemplate WorkerItemTemplate
        {
            get { return (System.Windows.DataTemplate)GetValue(WorkerItemTemplateProperty); }
            set { SetValue(WorkerItemTemplateProperty, value); }
        }

        public IWorkItem WorkItem
        {
            get { return (IWorkItem)GetValue(WorkItemProperty); }
            private set { SetValue(WorkItemPropertyKey, value); }
        }

        public bool CloseWhenFinished
        {
            get { return (bool)GetValue(CloseWhenFinishedProperty); }
            set { SetValue(CloseWhenFinishedProperty, value); }
        }
        #endregion

        #region Handlers
        void WorkItemControl_WorkItemStatusChanged(object sender, EventArgs e)
        {
            switch (WorkItem.WorkStatus)
            {
                case WorkItemStatus.Cancelling:
                case WorkItemStatus.NotStarted:
                case WorkItemStatus.Running:
                case WorkItemStatus.FinishedWithError:
                    break;
                case WorkItemStatus.Finished:
                    // Only Finished closes the dialog automatically. FinishedWithError waits for a
                    // button, and the IsVisible check skips a window that is not shown.
                    if (this.CloseWhenFinished && this.IsVisible)
                    {
                        this.DialogResult = (WorkItem.Error == null);
                    }
                    break;
                default:
                    break;
            }
        }

        //On Cancel
        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            // Sets the result to false, which closes the dialog, and then asks the work item to
            // cancel.
            this.DialogResult = false;
            WorkItem.Cancel();
        }

        //Finish
        private void btContinue_Click(object sender, RoutedEventArgs e)
        {
            // Closes with true only if the item ended without error, so an item that finished with
            // an error yields false.
            this.DialogResult = (WorkItem.Error == null);
        }
        #endregion
    }
}
