/*
 * Collects the name, id and rights flag for a new alarm tree, with the window as its own
 * DataContext so the XAML binds directly to the three dependency properties. On OK, an id that is
 * blank after trimming is replaced by a new upper-case GUID string, and the dialog closes with
 * DialogResult true. The GUID button replaces the id whether or not it is blank.
 */
using RALROVO.Controls.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RALROVO.AlarmServer.DataModel
{
	/// <summary>
	/// Interaction logic for NewAlarmTreeDialog.xaml
	/// </summary>
	public partial class NewAlarmTreeDialog : IconlessWindow
	{

		#region DP AlarmTreeName

		/// <summary>
		/// Both string properties default to an empty string rather than null, so the Trim call in
		/// OKButton_Click has a value to work on unless a binding sets null.
		/// </summary>
		public static readonly DependencyProperty AlarmTreeNameProperty =
			DependencyProperty.Register("AlarmTreeName",
			typeof(string), typeof(NewAlarmTreeDialog),
			new UIPropertyMetadata(string.Empty));

		public string AlarmTreeName
		{
			get { return (string)GetValue(AlarmTreeNameProperty); }
			set { SetValue(AlarmTreeNameProperty, value); }
		}

		#endregion

		#region DP AlarmTreeId

		public static readonly DependencyProperty AlarmTreeIdProperty =
			DependencyProperty.Register("AlarmTreeId",
			typeof(string), typeof(NewAlarmTreeDialog),
			new UIPropertyMetadata(string.Empty));

		public string AlarmTreeId
		{
			get { return (string)GetValue(AlarmTreeIdProperty); }
			set { SetValue(AlarmTreeIdProperty, value); }
		}

		#endregion

		#region DP DefinesRights

		/// <summary>
		/// Defaults to false. No code in this class reads it, so it is only passed through
		/// bindings.
		/// </summary>
		public static readonly DependencyProperty DefinesRightsProperty =
			DependencyProperty.Register(
				"DefinesRights",
				typeof (bool), 
				typeof (NewAlarmTreeDialog),
				new UIPropertyMetadata(false)
			);

		public bool DefinesRights
		{
			get { return (bool) GetValue(DefinesRightsProperty); }
			set { SetValue(DefinesRightsProperty, value); }
		}

		#endregion

		public NewAlarmTreeDialog()
		{
			InitializeComponent();

			DataContext = this;
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// Whitespace-only ids count as blank. The default GUID format is 36 characters, which
			// ToUpper turns to upper case.
			if (AlarmTreeId.Trim() == string.Empty)
			{
				AlarmTreeId = Guid.NewGuid().ToString().ToUpper();
			}

			DialogResult = true;
			Close();
		}

		private void CreateGUIDButton_Click(object sender, RoutedEventArgs e)
		{
			AlarmTreeId = Guid.NewGuid().ToString().ToUpper();
		}

	}
}
