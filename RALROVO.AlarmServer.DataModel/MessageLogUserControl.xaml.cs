/*
 * Shows the message log for a time window in a data grid. Setting SelectedTimePeriod computes From
 * and To in UTC and starts a read. Each read runs MessageLog.ReadMessages on a background task and
 * hands the list back to the UI thread. There it becomes Messages, is sorted newest first and, if
 * a filter string was stored, gets an alarm point ids column filter. A read counter lets only the
 * most recent read update the grid.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using RALROVO.AlarmServer.Messaging;
using RALROVO.Controls.Wpf;
using RALROVO.Dialogs.Wpf;
using System.Threading.Tasks;

namespace RALROVO.AlarmServer.DataModel
{
    public partial class MessageLogUserControl : UserControl
    {
        #region Messages

        public static readonly DependencyProperty MessagesProperty = DependencyProperty.Register(
            "Messages",
            typeof(ObservableCollection<Message>),
            typeof(MessageLogUserControl),
            new UIPropertyMetadata(null));

        public ObservableCollection<Message> Messages
        {
            get { return (ObservableCollection<Message>)GetValue(MessagesProperty); }
            set { SetValue(MessagesProperty, value); }
        }

        #endregion

        #region SelectedTimePeriod
         
        /// <summary>
        /// Nullable, so having no period is a valid state. The callback runs only on an actual
        /// change, so assigning the same period again starts no new read.
        /// </summary>
        public static readonly DependencyProperty SelectedTimePeriodProperty = DependencyProperty.Register(
            "SelectedTimePeriod",
            typeof(TimePeriod?),
            typeof(MessageLogUserControl),
            new UIPropertyMetadata
                (
                    null,
                    (DependencyObject d, DependencyPropertyChangedEventArgs e) =>
                    {
                        var messageLogUserControl = d as MessageLogUserControl;

                        TimePeriod? newSelectedTimePeriod = (TimePeriod?)e.NewValue;

                        messageLogUserControl.SetFromTo(newSelectedTimePeriod);

                        // No period leaves From and To as they were and starts no read.
                        if (newSelectedTimePeriod != null)
                        {
                            messageLogUserControl.ReadMessages();
                        }
                    }
                )
        );

        public TimePeriod? SelectedTimePeriod
        {
            get { return (TimePeriod?)GetValue(SelectedTimePeriodProperty); }
            set { SetValue(SelectedTimePeriodProperty, value); }
        }

        #endregion

        #region From / To

        public static readonly DependencyProperty FromProperty = DependencyProperty.Register(
            "From",
            typeof(DateTime),
            typeof(MessageLogUserControl),
            new UIPropertyMetadata(DateTime.MinValue));

        public DateTime From
        {
            get { return (DateTime)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public static readonly DependencyProperty ToProperty = DependencyProperty.Register(
            "To",
            typeof(DateTime),
            typeof(MessageLogUserControl),
            new UIPropertyMetadata(DateTime.MinValue));

        public DateTime To
        {
            get { return (DateTime)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        #endregion

        /// <summary>
        /// Empty means no filter. A non-empty value is applied to the alarm point ids column after
        /// each completed read.
        /// </summary>
        private string m_AlarmPointIdsFilter = String.Empty;

        /// <summary>
        /// Counts the reads started, on the UI thread; only the latest read shows its messages.
        /// </summary>
        private int m_ReadNumber;

        public MessageLogUserControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The filter is stored after the period is set, yet it still applies to the read this
        /// starts. That read touches m_AlarmPointIdsFilter only in its UI-thread continuation,
        /// which cannot run until this method returns. If the period equals the current one, no
        /// read starts.
        /// </summary>
        public void SetAlarmPointIdsFilter(TimePeriod timePeriod, string alarmPointIdsFilter)
        {
            SelectedTimePeriod = timePeriod;
            m_AlarmPointIdsFilter = alarmPointIdsFilter;
        }

        private void SetFromTo(TimePeriod? timePeriod)
        {
            if ( timePeriod == null ) { return; }

            // From starts equal to To, so FromTo, From or any other unlisted period gives an empty
            // span ending now.
            To = DateTime.UtcNow;
            From = To;

            switch (timePeriod)
            {
                case TimePeriod.LastHour: From = To.AddHours(-1); break;
                case TimePeriod.LastDay: From = To.AddDays(-1); break;
                case TimePeriod.LastWeek: From = To.AddDays(-7); break;
                // These are calendar months and years, not fixed day counts. From 31 March,
                // LastMonth gives 28 or 29 February at the same time of day.
                case TimePeriod.LastMonth: From = To.AddMonths(-1); break;
                case TimePeriod.LastYear: From = To.AddYears(-1); break;
            }
        }

        private void ReadMessages()
        {
            Messages = null;

            // The range and a new read number are captured on the UI thread, because dependency
            // properties may only be read on the thread that owns them.
            var tfrom = From;
            var tto = To;
            var readNumber = ++m_ReadNumber;

            var dt = DateTime.Now;
            Task.Factory.StartNew(() =>
            {
            
                // Runs off the UI thread. A null result posts nothing, so Messages stays null.
                var list = MessageLog.ReadMessages(tfrom, tto);
                Console.WriteLine("Read:" + (DateTime.Now - dt));
                dt = DateTime.Now;

                if (list != null)
                {
                    // The increment and this check both run on the UI thread, so comparing read
                    // numbers here needs no locking.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // A read started later has replaced this one.
                        if (readNumber != m_ReadNumber) return;

                        Messages = new ObservableCollection<Message>(list);
                        Console.WriteLine("Assign:" + (DateTime.Now - dt));
                        dt = DateTime.Now;

                        // An empty list still replaces Messages but skips sorting, filtering and
                        // scrolling.
                        if (Messages.Count < 1) return;

                        // show newest messages by default
                        var c = (ListCollectionView)CollectionViewSource.GetDefaultView(Messages);
                        c.SortDescriptions.Clear();
                        c.SortDescriptions.Add(new SortDescription("Timestamp", ListSortDirection.Descending));
                        Console.WriteLine("Sort:" + (DateTime.Now - dt));
                        dt = DateTime.Now;

                        // select filter on alarm point ids if specified
                        if (m_AlarmPointIdsFilter != String.Empty)
                        {
                            dgMessageLog.SetValue(DataGridExtension.FilterProperty, true);
                            foreach (var column in dgMessageLog.Columns)
                            {
                                if (column.SortMemberPath == "AlarmPointIdsString")
                                {
                                    column.SetValue(DataGridColumnExtension.FilterProperty, true);
                                    column.SetValue(DataGridColumnExtension.FilterConditionProperty, FilterCondition.Equals);
                                    column.SetValue(DataGridColumnExtension.FilterValueProperty, m_AlarmPointIdsFilter);
                                }
                            }
                        }

                        // The check covers a filter that leaves no rows to scroll to.
                        if (dgMessageLog.Items.Count > 0)
                        {
                            dgMessageLog.ScrollIntoView(dgMessageLog.Items[0]);
                        }
                        Console.WriteLine("ScrollIntoView:" + (DateTime.Now - dt));
                        dt = DateTime.Now;
                    }));
                }
            });
        }

        /// <summary>
        /// Re-reads the stored From and To without recomputing them, so a LastHour range stays
        /// anchored to the moment the period was set.
        /// </summary>
        private void dgMessageLog_ReadMessagesButton_Click(object sender, RoutedEventArgs e)
        {
            ReadMessages();
        }

        private void dgMessageLog_ClearFilterButton_Click(object sender, RoutedEventArgs e)
        {
            DataGrid grid = ((sender as Button).Tag as DataGrid);
            DataGridExtension.ClearFilters(grid);
        }

        private void dgMessageLog_ShowColumnsDialogButton_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's Tag must hold the DataGrid whose columns the dialog edits.
            Window wnd = new ColumnPropertiesDialog(((sender as Button).Tag as DataGrid).Columns)
            {
                // use first window as owner to avoid system-modal dialog 
                Owner = Application.Current.Windows[0]
            };
            wnd.ShowDialog();
        }
    }
}
