/*
 * Collects the id and name for a new alarm point through two dependency properties, with the
 * window as its own DataContext. On OK, an id that is blank after trimming is replaced by a new
 * upper-case GUID string before the dialog closes with DialogResult true. A separate button can
 * replace the id with a fresh GUID at any time.
 */
using RALROVO.Controls.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RALROVO.AlarmServer.DataModel
{
	/// <summary>
	/// Interaction logic for NewAlarmPointDialog.xaml
	/// </summary>
	public partial class NewAlarmPointDialog : IconlessWindow
	{

		#region DP AlarmPointId

		/// <summary>
		/// Defaults to an empty string rather than null, so the Trim call in OKButton_Click has a
		/// value to work on unless a binding sets null.
		/// </summary>
		public static readonly DependencyProperty AlarmPointIdProperty =
			DependencyProperty.Register("AlarmPointId",
			typeof(string), typeof(NewAlarmPointDialog),
			new UIPropertyMetadata(string.Empty));

		public string AlarmPointId
		{
			get { return (string)GetValue(AlarmPointIdProperty); }
			set { SetValue(AlarmPointIdProperty, value); }
		}

		#endregion

		#region DP AlarmPointName

		public static readonly DependencyProperty AlarmPointNameProperty =
			DependencyProperty.Register("AlarmPointName",
			typeof(string), typeof(NewAlarmPointDialog),
			new UIPropertyMetadata(string.Empty));

		public string AlarmPointName
		{
			get { return (string)GetValue(AlarmPointNameProperty); }
			set { SetValue(AlarmPointNameProperty, value); }
		}

		#endregion

		public NewAlarmPointDialog()
		{
			InitializeComponent();

			DataContext = this;
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// A whitespace-only id also counts as blank. For example, "   " becomes a 36-character
			// GUID string in upper case with hyphens.
			if (AlarmPointId.Trim() == string.Empty)
			{
				AlarmPointId = Guid.NewGuid().ToString().ToUpper();
			}

			DialogResult = true;
			Close();
		}

		private void CreateGUIDButton_Click(object sender, RoutedEventArgs e)
		{
			AlarmPointId = Guid.NewGuid().ToString().ToUpper();
		}

	}
}
