/*
 * Lets the user pick a history time range. Each end of the range is held both as a UTC instant
 * (DateTimeFrom, DateTimeTo) and as a local date part plus a local time-of-day part. Change
 * callbacks keep the two forms in step: a new UTC value is split into local date and time, and a
 * new local date or time is joined with its sibling part and converted back to UTC. Picking a
 * relative SelectedTimePeriod fills the local parts from the current clock, and the same callbacks
 * then update the UTC ends. The dialog binds to itself and reports acceptance through
 * DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.Controls.Wpf;

namespace RALROVO.AlarmServer.DataModel
{
    public partial class GetHistoryDialog : IconlessWindow
    {
        #region Dependency Properties
        
        // The SelectedTimePeriod DependencyProperty.
            
        public static readonly DependencyProperty SelectedTimePeriodProperty;

        // The SelectedAlarmPointPackages DependencyProperty.

        public static readonly DependencyProperty SelectedAlarmPointPackagesProperty;

        // The DateTimeFrom dependency property.
        
        public static readonly DependencyProperty DateTimeFromProperty;  
        
        // The DateTimeTo dependency property.

        public static readonly DependencyProperty DateTimeToProperty;
        
        // The LocalTimeFrom dependency property.
        
        public static readonly DependencyProperty LocalTimeFromProperty;  
        
        // The LocalTimeTo dependency property.

        public static readonly DependencyProperty LocalTimeToProperty;

        // The LocalDateFrom dependency property.

        public static readonly DependencyProperty LocalDateFromProperty;

        // The LocalDateTo dependency property.

        public static readonly DependencyProperty LocalDateToProperty;

        /// <summary>
        /// Registers eight properties. All except SelectedAlarmPointPackages bind two-way by
        /// default and have a change callback. Only the two UTC ends also coerce their values.
        /// </summary>
        static GetHistoryDialog() 
        {
            var selectedTimePeriodMetadata = new FrameworkPropertyMetadata();

            // FromTo is the default and its callback branch returns at once, so no range is filled
            // in until a relative period is chosen.
            selectedTimePeriodMetadata.DefaultValue = TimePeriod.FromTo;
            selectedTimePeriodMetadata.BindsTwoWayByDefault = true;
            selectedTimePeriodMetadata.PropertyChangedCallback = new PropertyChangedCallback(SelectedTimePeriodPropertyChanged);

            GetHistoryDialog.SelectedTimePeriodProperty =
                DependencyProperty.Register (
			        "SelectedTimePeriod",
			        typeof(TimePeriod),
			        typeof (GetHistoryDialog),
			        selectedTimePeriodMetadata);

            // Plain metadata: the default is null, there is no callback, and binding is one-way
            // unless the binding itself asks for two-way.
            var selectedAlarmPointsPackagesMetadata = new FrameworkPropertyMetadata();

            GetHistoryDialog.SelectedAlarmPointPackagesProperty =
                DependencyProperty.Register (
			        "SelectedAlarmPointPackages",
                    typeof(IList<AlarmPointsPackage>),
			        typeof (GetHistoryDialog),
			        selectedAlarmPointsPackagesMetadata);

            var dateTimeFromMetadata = new FrameworkPropertyMetadata();

            dateTimeFromMetadata.BindsTwoWayByDefault = true;
            dateTimeFromMetadata.PropertyChangedCallback = new PropertyChangedCallback(DateTimeFromPropertyChanged);
            // WPF coerces before it raises the change callback, so DateTimeFromPropertyChanged
            // always receives a UTC-kind value and its ToLocalTime shifts it by the local offset.
            dateTimeFromMetadata.CoerceValueCallback = new CoerceValueCallback(CoerceDateTimeKindToUTC);

            GetHistoryDialog.DateTimeFromProperty = 
                DependencyProperty.Register (
			        "DateTimeFrom",
                    typeof(DateTime),   
			        typeof(GetHistoryDialog),
                    dateTimeFromMetadata);

            var dateTimeToMetadata = new FrameworkPropertyMetadata();

            dateTimeToMetadata.BindsTwoWayByDefault = true;
            dateTimeToMetadata.PropertyChangedCallback = new PropertyChangedCallback(DateTimeToPropertyChanged);
            // Same coercion as the From end, so both ends are stored with UTC kind.
            dateTimeToMetadata.CoerceValueCallback = new CoerceValueCallback(CoerceDateTimeKindToUTC);

            GetHistoryDialog.DateTimeToProperty = 
                DependencyProperty.Register (
			        "DateTimeTo",
                    typeof(DateTime),
			        typeof(GetHistoryDialog),
			        dateTimeToMetadata);

            // The four local parts have no coercion. Each one's change callback rebuilds the
            // matching UTC end from that part and its sibling.
            var localTimeFromMetadata = new FrameworkPropertyMetadata();

            localTimeFromMetadata.BindsTwoWayByDefault = true;
            localTimeFromMetadata.PropertyChangedCallback = new PropertyChangedCallback(LocalTimeFromPropertyChanged);

            GetHistoryDialog.LocalTimeFromProperty =
                DependencyProperty.Register (
			        "LocalTimeFrom",
                    typeof(TimeSpan),   
			        typeof(GetHistoryDialog),
                    localTimeFromMetadata);

            var localTimeToMetadata = new FrameworkPropertyMetadata();

            localTimeToMetadata.BindsTwoWayByDefault = true;
            localTimeToMetadata.PropertyChangedCallback = new PropertyChangedCallback(LocalTimeToPropertyChanged);

            GetHistoryDialog.LocalTimeToProperty =
                DependencyProperty.Register (
			        "LocalTimeTo",
			        typeof(TimeSpan),
			        typeof (GetHistoryDialog),
			        localTimeToMetadata);

            var localDateFromMetadata = new FrameworkPropertyMetadata();

            localDateFromMetadata.BindsTwoWayByDefault = true;
            localDateFromMetadata.PropertyChangedCallback = new PropertyChangedCallback(LocalDateFromPropertyChanged);

            GetHistoryDialog.LocalDateFromProperty =
                DependencyProperty.Register (
			        "LocalDateFrom",
                    typeof(DateTime),   
			        typeof(GetHistoryDialog),
                    localDateFromMetadata);

            var localDateToMetadata = new FrameworkPropertyMetadata();

            localDateToMetadata.BindsTwoWayByDefault = true;
            localDateToMetadata.PropertyChangedCallback = new PropertyChangedCallback(LocalDateToPropertyChanged);

            GetHistoryDialog.LocalDateToProperty =
                DependencyProperty.Register (
			        "LocalDateTo",
                    typeof(DateTime),   
			        typeof(GetHistoryDialog),
			        localDateToMetadata);
        }

        // The SelectedTimePeriodProperty CLR Property.

        public TimePeriod SelectedTimePeriod 
        { 
            get 
            {
                return (TimePeriod) GetValue(SelectedTimePeriodProperty); 
            }

            set 
            { 
                SetValue(SelectedTimePeriodProperty, value); 
            } 
        }

        // The SelectedAlarmPointPackagesProperty CLR Property.

        public IList<AlarmPointsPackage> SelectedAlarmPointPackages
        {
            get { return (IList<AlarmPointsPackage>) GetValue(SelectedAlarmPointPackagesProperty); }
            set { SetValue(SelectedAlarmPointPackagesProperty, value); }
        }

        // The DateTimeFromProperty CLR Property.

        public DateTime DateTimeFrom
        {
            get { return (DateTime) GetValue(DateTimeFromProperty); }
            set { SetValue(DateTimeFromProperty, value); }
        }

        // The DateTimeToProperty CLR Property.

        public DateTime DateTimeTo
        {
            get { return (DateTime) GetValue(DateTimeToProperty); }
            set { SetValue(DateTimeToProperty, value); }
        }

        // The LocalTimeFromProperty CLR Property.

        public TimeSpan LocalTimeFrom
        {
            get { return (TimeSpan) GetValue(LocalTimeFromProperty); }
            set { SetValue(LocalTimeFromProperty, value); }
        }

        // The LocalTimeToProperty CLR Property.

        public TimeSpan LocalTimeTo
        {
            get { return (TimeSpan) GetValue(LocalTimeToProperty); }
            set { SetValue(LocalTimeToProperty, value); }
        }

        // The LocalDateFromProperty CLR Property.

        public DateTime LocalDateFrom
        {
            get { return (DateTime) GetValue(LocalDateFromProperty); }
            set { SetValue(LocalDateFromProperty, value); }
        }

        // The LocalDateToProperty CLR Property.

        public DateTime LocalDateTo
        {
            get { return (DateTime) GetValue(LocalDateToProperty); }
            set { SetValue(LocalDateToProperty, value); }
        }
        
        // The SelectedTimePeriodPropertyChanged event handler.

        public static void SelectedTimePeriodPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) 
        {
            // WPF calls this only when the period actually changes. Each relative period writes
            // the local time before the local date. The first write briefly pairs the new time
            // with the old date and pushes that mix into the UTC end; the date write that follows
            // rebuilds the UTC end correctly. Example: LastHour at 00:30 local gives a From of
            // 23:30 on the previous day, so LocalDateFrom ends up one day earlier than
            // LocalDateTo.
            GetHistoryDialog dialog = sender as GetHistoryDialog;

            switch(dialog.SelectedTimePeriod) 
            {
                case TimePeriod.LastHour:
                    {
                        var now = DateTime.Now;
                        // The spans are fixed lengths subtracted from the local clock: one hour
                        // here, then 1, 7, 28 and 365 days for LastDay, LastWeek, LastMonth and
                        // LastYear.
                        var from = now.Subtract(new TimeSpan(1,0,0));
                        dialog.LocalTimeFrom = from.TimeOfDay;
                        dialog.LocalDateFrom = from.Date;
                        dialog.LocalTimeTo = now.TimeOfDay;
                        dialog.LocalDateTo = now.Date;
                    }
                    break;
                    
                case TimePeriod.LastDay:
                    {
                        var now = DateTime.Now;
                        var from = now.Subtract(new TimeSpan(1,0,0,0));
                        dialog.LocalTimeFrom = from.TimeOfDay;
                        dialog.LocalDateFrom = from.Date;
                        dialog.LocalTimeTo = now.TimeOfDay;
                        dialog.LocalDateTo = now.Date;
                        break;
                    }
                    
                case TimePeriod.LastWeek:
                    {
                        var now = DateTime.Now;
                        var from = now.Subtract(new TimeSpan(7,0,0,0));
                        dialog.LocalTimeFrom = from.TimeOfDay;
                        dialog.LocalDateFrom = from.Date;
                        dialog.LocalTimeTo = now.TimeOfDay;
                        dialog.LocalDateTo = now.Date;
                        break;
                    }
                    
                case TimePeriod.LastMonth:
                    {
                        var now = DateTime.Now;
                        var from = now.Subtract(new TimeSpan(28,0,0,0));
                        dialog.LocalTimeFrom = from.TimeOfDay;
                        dialog.LocalDateFrom = from.Date;
                        dialog.LocalTimeTo = now.TimeOfDay;
                        dialog.LocalDateTo = now.Date;
                        break; 
                    }
                    
                case TimePeriod.LastYear:
                    {
                        var now = DateTime.Now;
                        var from = now.Subtract(new TimeSpan(365,0,0,0));
                        dialog.LocalTimeFrom = from.TimeOfDay;
                        dialog.LocalDateFrom = from.Date;
                        dialog.LocalTimeTo = now.TimeOfDay;
                        dialog.LocalDateTo = now.Date;
                        break; 
                    }
                    
                // FromTo, From and any other value return without touching the range, leaving
                // whatever the user entered.
                case TimePeriod.FromTo:
                    return;
                    
                case TimePeriod.From:
                    return;
                    
				default:
					return;
            }
        }

        // Coerce any DateTime value to UTC.

        public static object CoerceDateTimeKindToUTC(DependencyObject d, object value) 
        {
            // SpecifyKind only relabels the value and keeps its ticks. A local-kind input
            // therefore keeps its clock reading and is from then on treated as UTC.
            return DateTime.SpecifyKind((DateTime)value, DateTimeKind.Utc);            
        }

        // The DateTimeFromPropertyChanged event handler.

        public static void DateTimeFromPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) 
        {   
            // Splits the new UTC instant into a local date and a local time. The date is written
            // first; its callback joins it with the old LocalTimeFrom and writes a transitional
            // DateTimeFrom. The time write then restores the original instant. The loop stops
            // because writing an unchanged value raises no callback.
            GetHistoryDialog dialog = sender as GetHistoryDialog;

            DateTime newHistoryDateFrom = ((DateTime)e.NewValue).ToLocalTime();

            // Subtracting TimeOfDay leaves midnight of the local day. For example, 14:30 UTC in a
            // UTC+2 zone becomes local 16:30, so the date part is that day at 00:00 and the time
            // part is 16:30.
            dialog.LocalDateFrom = newHistoryDateFrom.Subtract(newHistoryDateFrom.TimeOfDay);
            dialog.LocalTimeFrom = newHistoryDateFrom.TimeOfDay;
        }

        // The DateTimeToPropertyChanged event handler.

        public static void DateTimeToPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) 
        {   
            // Same split as DateTimeFromPropertyChanged, for the To end.
            GetHistoryDialog dialog = sender as GetHistoryDialog;

            DateTime newHistoryDateTo = ((DateTime)e.NewValue).ToLocalTime();

            dialog.LocalDateTo = newHistoryDateTo.Subtract(newHistoryDateTo.TimeOfDay);
            dialog.LocalTimeTo = newHistoryDateTo.TimeOfDay;
        }    
    
        // The LocalTimeFromPropertyChanged event handler.

        public static void LocalTimeFromPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) 
        {   
            // Keeps LocalDateFrom's calendar day and replaces its time with the new value. It then
            // marks the result as local and writes its UTC form to DateTimeFrom.
            GetHistoryDialog dialog = sender as GetHistoryDialog;

            var newHistoryTimeFrom = (TimeSpan)e.NewValue;
            var newHistoryDateFrom = dialog.LocalDateFrom.Subtract(dialog.LocalDateFrom.TimeOfDay).Add(newHistoryTimeFrom);
            // Marking the kind as Local makes ToUniversalTime subtract the local offset. For
            // example, 09:00 local in a UTC+1 zone becomes 08:00 UTC.
            newHistoryDateFrom = DateTime.SpecifyKind(newHistoryDateFrom, DateTimeKind.Local);

            dialog.DateTimeFrom = newHistoryDateFrom.ToUniversalTime();
        }
    
        // The LocalTimeToPropertyChanged event handler.

        public static void LocalTimeToPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) 
        {   
            // Mirror of LocalTimeFromPropertyChanged for the To end.
            GetHistoryDialog dialog = sender as GetHistoryDialog;

            var newHistoryTimeTo = (TimeSpan)e.NewValue;
            var newHistoryDateTo = dialog.LocalDateTo.Subtract(dialog.LocalDateTo.TimeOfDay).Add(newHistoryTimeTo);
            newHistoryDateTo = DateTime.SpecifyKind(newHistoryDateTo, DateTimeKind.Local);

            dialog.DateTimeTo = newHistoryDateTo.ToUniversalTime();
        }

        // The LocalDateFromPropertyChanged event handler.

        public static void LocalDateFromPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) 
        {   
            // Uses only the calendar day of the new value, whatever time it carries, and adds the
            // current LocalTimeFrom. For example, a date value carrying 14:00 combined with a
            // LocalTimeFrom of 08:00 gives 08:00 local on that day, which is then written to
            // DateTimeFrom as UTC.
            GetHistoryDialog dialog = sender as GetHistoryDialog;

            var newHistoryDateFrom = (DateTime)e.NewValue;
            var dateTime = newHistoryDateFrom.Subtract(newHistoryDateFrom.TimeOfDay).Add(dialog.LocalTimeFrom);
            dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Local);

            dialog.DateTimeFrom = dateTime.ToUniversalTime();
        }
    
        // The LocalDateToPropertyChanged event handler.

        public static void LocalDateToPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) 
        {   
            // Mirror of LocalDateFromPropertyChanged for the To end.
            GetHistoryDialog dialog = sender as GetHistoryDialog;

            var newHistoryDateTo = (DateTime)e.NewValue;
            var dateTime = newHistoryDateTo.Subtract(newHistoryDateTo.TimeOfDay).Add(dialog.LocalTimeTo);
            dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Local);

            dialog.DateTimeTo = dateTime.ToUniversalTime();
        }

        #endregion Dependency Properties

        #region Constructor

        public GetHistoryDialog()
        {
            // DataContext is the dialog itself, so the XAML bindings resolve against the
            // dependency properties above.
            this.InitializeComponent();
            this.DataContext = this;
        }

        #endregion Constructor

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // On a window opened with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }
    }
}
