/*
 * Shows an alarm point's general settings in a tab page and writes edits back on demand. The
 * control is its own DataContext, so its XAML binds through the AlarmPoint and IsReadOnly
 * properties. UpdateSource pushes the name and id text boxes into the bound source, and does
 * nothing when the tab is read-only.
 */
using RALROVO.AlarmServer.Shared.Data;
using System.Windows.Controls;
using System.Windows;

namespace RALROVO.AlarmServer.DataModel
{
	/// <summary>
	/// Interaction logic for AlarmPointGeneralTabContent.xaml
	/// </summary>
	public partial class AlarmPointGeneralTabContent : UserControl, IUpdateSource
	{
		private Data.AlarmPoint m_AlarmPoint;
		public Data.AlarmPoint AlarmPoint
		{
			get { return m_AlarmPoint; }
			set
			{
				m_AlarmPoint = value;
			}
		}

		private bool m_IsReadOnly;
		public bool IsReadOnly
		{
			get { return m_IsReadOnly; }
			private set { m_IsReadOnly = value; }
		}

		public AlarmPointGeneralTabContent(Data.AlarmPoint alarmPoint, bool isreadOnly)
		{
			InitializeComponent();
			AlarmPoint = alarmPoint;
			IsReadOnly = isreadOnly;
			// The properties raise no change notification, so the DataContext is set last so that
			// bindings first resolve against values already in place.
			this.DataContext = this;
		}

		public void UpdateSource()
		{
			if(IsReadOnly) return;

			tb_Name.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			tb_Id.GetBindingExpression(TextBox.TextProperty).UpdateSource();
		}
	}
}
