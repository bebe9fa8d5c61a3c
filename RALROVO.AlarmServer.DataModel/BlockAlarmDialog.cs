/*
 * Holds a block flag and a from/to range in which each end is stored twice: as one UTC DateTime,
 * and as a local calendar date plus a local time of day. Change callbacks keep the two forms in
 * step, so bindings can edit either the split local fields or the combined UTC value. The dialog
 * binds to itself and reports acceptance through DialogResult.
 */
using System;
using System.Windows;

namespace RALROVO.AlarmServer.DataModel
{
	///<summary>
	/// Interaction logic for BlockAlarmDialog.xaml
	///</summary>
	public partial class BlockAlarmDialog : RALROVO.Controls.Wpf.IconlessWindow
	{
		#region Properties

		/// <summary>
		/// Defaults to false. Like every property here, it binds two-way by default, so bound
		/// controls write back without Mode=TwoWay in XAML.
		/// </summary>
		public static readonly DependencyProperty BlockAlarmProperty = DependencyProperty.Register("BlockAlarm", typeof(bool), typeof(BlockAlarmDialog), new FrameworkPropertyMetadata() { DefaultValue = false, BindsTwoWayByDefault = true });
		public bool BlockAlarm
		{
			get { return (bool)GetValue(BlockAlarmProperty); }
			set	{ SetValue(BlockAlarmProperty, value); }
		}

		/// <summary>
		/// The coerce callback runs before the change callback, so DateTimeFromPropertyChanged
		/// always receives a Utc-kind value.
		/// </summary>
		public static readonly DependencyProperty DateTimeFromProperty = DependencyProperty.Register("DateTimeFrom", typeof(DateTime), typeof(BlockAlarmDialog), new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true, PropertyChangedCallback = DateTimeFromPropertyChanged, CoerceValueCallback = CoerceDateTimeKindToUTC });
		public DateTime DateTimeFrom
		{
			get	{ return (DateTime)GetValue(DateTimeFromProperty); }
			set	{ SetValue(DateTimeFromProperty, value); }
		}

		public static readonly DependencyProperty DateTimeToProperty = DependencyProperty.Register("DateTimeTo", typeof(DateTime), typeof(BlockAlarmDialog), new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true, PropertyChangedCallback = DateTimeToPropertyChanged, CoerceValueCallback = CoerceDateTimeKindToUTC });
		public DateTime DateTimeTo
		{
			get { return (DateTime)GetValue(DateTimeToProperty); }
			set	{ SetValue(DateTimeToProperty, value); }
		}

		public static readonly DependencyProperty LocalTimeFromProperty = DependencyProperty.Register("LocalTimeFrom", typeof(TimeSpan), typeof(BlockAlarmDialog), new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true, PropertyChangedCallback = LocalTimeFromPropertyChanged });
		public TimeSpan LocalTimeFrom
		{
			get	{ return (TimeSpan)GetValue(LocalTimeFromProperty); }
			set	{ SetValue(LocalTimeFromProperty, value); }
		}

		public static readonly DependencyProperty LocalTimeToProperty = DependencyProperty.Register("LocalTimeTo", typeof(TimeSpan), typeof(BlockAlarmDialog), new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true, PropertyChangedCallback = LocalTimeToPropertyChanged });
		public TimeSpan LocalTimeTo
		{
			get	{ return (TimeSpan)GetValue(LocalTimeToProperty); }
			set	{ SetValue(LocalTimeToProperty, value); }
		}

		/// <summary>
		/// Holds local midnight of the start day; only its date part is used when the UTC value is
		/// rebuilt.
		/// </summary>
		public static readonly DependencyProperty LocalDateFromProperty = DependencyProperty.Register("LocalDateFrom", typeof(DateTime), typeof(BlockAlarmDialog), new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true, PropertyChangedCallback = LocalDateFromPropertyChanged });
		public DateTime LocalDateFrom
		{
			get	{ return (DateTime)GetValue(LocalDateFromProperty); }
			set	{ SetValue(LocalDateFromProperty, value); }
		}

		public static readonly DependencyProperty LocalDateToProperty = DependencyProperty.Register("LocalDateTo", typeof(DateTime), typeof(BlockAlarmDialog), new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true, PropertyChangedCallback = LocalDateToPropertyChanged });
		public DateTime LocalDateTo
		{
			get	{ return (DateTime)GetValue(LocalDateToProperty); }
			set	{ SetValue(LocalDateToProperty, value); }
		}

		#endregion //Properties

		#region PropertyChangedCallbacks

		/// <summary>
		/// SpecifyKind relabels the value as UTC without shifting its clock. A value that means
		/// local 08:00 is stored as 08:00 UTC, so callers must convert before setting.
		/// </summary>
		public static object CoerceDateTimeKindToUTC(DependencyObject d, object value)
		{
			return DateTime.SpecifyKind((DateTime)value, DateTimeKind.Utc);
		}

		public static void DateTimeFromPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			BlockAlarmDialog Source = sender as BlockAlarmDialog;
			// ToLocalTime converts because the coerced value is Utc-kind. With a +02:00 offset,
			// 22:30 UTC becomes 00:30 on the following local day.
			DateTime DateAndTime = ((DateTime)e.NewValue).ToLocalTime();
			// Subtracting the time of day leaves local midnight, so in that example LocalDateFrom
			// becomes the following day at 00:00 and LocalTimeFrom becomes 00:30. Each of these
			// writes re-enters the matching Local* callback, which rebuilds DateTimeFrom from the
			// date and time fields as they stand at that moment. WPF runs a change callback only
			// when the stored value actually differs.
			Source.LocalDateFrom = DateAndTime.Subtract(DateAndTime.TimeOfDay);
			Source.LocalTimeFrom = DateAndTime.TimeOfDay;
		}
		
		public static void DateTimeToPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			BlockAlarmDialog Source = sender as BlockAlarmDialog;
			DateTime DateAndTime = ((DateTime)e.NewValue).ToLocalTime();
			Source.LocalDateTo = DateAndTime.Subtract(DateAndTime.TimeOfDay);
			Source.LocalTimeTo = DateAndTime.TimeOfDay;
		}

		public static void LocalTimeFromPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			BlockAlarmDialog Source = sender as BlockAlarmDialog;
			TimeSpan NewTime = (TimeSpan)e.NewValue;
			// Strips any time portion from the stored date before adding the new time, so only its
			// calendar day counts. A time span of 25 hours lands at 01:00 on the next day.
			DateTime DateAndTime = Source.LocalDateFrom.Subtract(Source.LocalDateFrom.TimeOfDay).Add(NewTime);
			// Marking the sum as Local makes ToUniversalTime shift it by the local offset. For
			// example, 00:30 local at +02:00 gives 22:30 UTC on the previous day.
			DateAndTime = DateTime.SpecifyKind(DateAndTime, DateTimeKind.Local);
			Source.DateTimeFrom = DateAndTime.ToUniversalTime();
		}
		
		public static void LocalTimeToPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			BlockAlarmDialog Source = sender as BlockAlarmDialog;
			TimeSpan NewTime = (TimeSpan)e.NewValue;
			DateTime DateAndTime = Source.LocalDateTo.Subtract(Source.LocalDateTo.TimeOfDay).Add(NewTime);
			DateAndTime = DateTime.SpecifyKind(DateAndTime, DateTimeKind.Local);
			Source.DateTimeTo = DateAndTime.ToUniversalTime();
		}
		
		public static void LocalDateFromPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			BlockAlarmDialog Source = sender as BlockAlarmDialog;
			DateTime NewDate = (DateTime)e.NewValue;
			// Mirror of the time callback: the new date supplies the day, and the current
			// LocalTimeFrom supplies the time of day.
			DateTime DateAndTime = NewDate.Subtract(NewDate.TimeOfDay).Add(Source.LocalTimeFrom);
			DateAndTime = DateTime.SpecifyKind(DateAndTime, DateTimeKind.Local);
			Source.DateTimeFrom = DateAndTime.ToUniversalTime();
		}
		
		public static void LocalDateToPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			BlockAlarmDialog Source = sender as BlockAlarmDialog;
			DateTime NewDate = (DateTime)e.NewValue;
			DateTime DateAndTime = NewDate.Subtract(NewDate.TimeOfDay).Add(Source.LocalTimeTo);
			DateAndTime = DateTime.SpecifyKind(DateAndTime, DateTimeKind.Local);
			Source.DateTimeTo = DateAndTime.ToUniversalTime();
		}

		#endregion //PropertyChangedCallbacks

		#region public void BlockAlarmDialog()..

		///<summary>
		/// Constructs the BlockAlarmDialog.
		///</summary>
        public BlockAlarmDialog()
		{
            InitializeComponent();
			// Using the dialog itself as data context lets the XAML bind straight to these
			// dependency properties.
			DataContext = this;
		}

		#endregion //public void BlockAlarmDialog()..

		#region #private void OKButton_Click(object sender, RoutedEventArgs e)
		///<summary>
		/// Handles click in [OK], sets the dialog result.
		///</summary>
		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return true; this class sets it only here.
            DialogResult = true;
		}

		#endregion //#private void OKButton_Click(..)

	}
}
