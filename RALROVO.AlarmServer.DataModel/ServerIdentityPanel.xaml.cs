using System.Windows;
using System.Windows.Controls;

namespace RALROVO.AlarmServer.DataModel
{
	/// <summary>
	/// Address, user name and password of one server, edited in the download and upload dialogs.
	/// </summary>
	public partial class ServerIdentityPanel : UserControl
	{
		public static readonly DependencyProperty AddressProperty = DependencyProperty.Register("Address", typeof(string), typeof(ServerIdentityPanel), new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true });
		public string Address
		{
			get { return (string)GetValue(AddressProperty); }
			set { SetValue(AddressProperty, value); }
		}

		public static readonly DependencyProperty UserNameProperty = DependencyProperty.Register("UserName", typeof(string), typeof(ServerIdentityPanel), new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true });
		public string UserName
		{
			get { return (string)GetValue(UserNameProperty); }
			set { SetValue(UserNameProperty, value); }
		}

		/// <summary>
		/// A PasswordBox does not bind its password, so this property and the box copy each other.
		/// </summary>
		public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(ServerIdentityPanel), new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true, PropertyChangedCallback = PasswordPropertyChanged });
		public string Password
		{
			get { return (string)GetValue(PasswordProperty); }
			set { SetValue(PasswordProperty, value); }
		}

		public ServerIdentityPanel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Checks the address as it is shown with URIValidator.
		/// </summary>
		/// <returns>true when the address is not a valid endpoint address</returns>
		public bool HasErrors()
		{
			tb_Address.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			return Validation.GetHasError(tb_Address);
		}

		private static void PasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			ServerIdentityPanel panel = sender as ServerIdentityPanel;
			string password = (string)e.NewValue ?? string.Empty;
			if (panel.pb_Password.Password != password)
			{
				panel.pb_Password.Password = password;
			}
		}

		private void pb_Password_PasswordChanged(object sender, RoutedEventArgs e)
		{
			Password = pb_Password.Password;
		}
	}
}
