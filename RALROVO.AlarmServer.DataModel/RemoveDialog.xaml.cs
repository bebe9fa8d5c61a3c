/*
 * A confirmation window for removing the items in SelectedItems. It offers a RemoveAllOccurences
 * option, plus a flag that controls whether that option is enabled. It binds to its own
 * properties, and OK closes it with a true DialogResult.
 */
using System.Collections;
using System.Windows;
using RALROVO.Controls.Wpf;

namespace RALROVO.AlarmServer.DataModel
{
    public partial class RemoveDialog : IconlessWindow
    {
        #region Dependency Properties

        // The SelectedItems DependencyProperty.

        public static readonly DependencyProperty SelectedItemsProperty = 
            DependencyProperty.Register (
			    "SelectedItems",
                typeof(IList),
			    typeof (RemoveDialog),
                new FrameworkPropertyMetadata(null)
        );

        // The RemoveAllOccurencesProperty dependency property.

        public static readonly DependencyProperty RemoveAllOccurencesProperty = 
            DependencyProperty.Register(
			    "RemoveAllOccurences",
                typeof(bool),   
			    typeof(RemoveDialog),
                new UIPropertyMetadata(false)
        );

        // The RemoveAllOccurencesEnabledProperty dependency property.

        public static readonly DependencyProperty RemoveAllOccurencesEnabledProperty =
            DependencyProperty.Register(
                "RemoveAllOccurencesEnabled",
                typeof(bool),
                typeof(RemoveDialog),
                new UIPropertyMetadata(true)
        );

        #endregion Dependency Properties

        public IList SelectedItems { get { return (IList)GetValue(SelectedItemsProperty); } set { SetValue(SelectedItemsProperty, value); } }
        /// <summary>
        /// The option starts unchecked, while RemoveAllOccurencesEnabled starts true, so by default
        /// it is offered but not chosen.
        /// </summary>
        public bool RemoveAllOccurences { get { return (bool)GetValue(RemoveAllOccurencesProperty); } set { SetValue(RemoveAllOccurencesProperty, value); } }
        public bool RemoveAllOccurencesEnabled { get { return (bool)GetValue(RemoveAllOccurencesEnabledProperty); } set { SetValue(RemoveAllOccurencesEnabledProperty, value); } }

        public RemoveDialog()
        {
            this.InitializeComponent();
            // DataContext is the dialog itself, so the XAML binds directly to the three properties
            // above.
            DataContext = this;
        }
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
