using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace RALROVO.Controls.Wpf
{
    /// <summary>
    /// Asks the user for one line of text. The dialog closes with true only when every rule of
    /// ValidationRules accepts the text; otherwise the first rule's error is shown under the box.
    /// </summary>
    public partial class StringInputDialog : IconlessWindow
    {
        #region Ctor

        public StringInputDialog()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(StringInputDialog), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(StringInputDialog), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Text shown above the input box.
        /// </summary>
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// The text entered; set it before ShowDialog to offer a default.
        /// </summary>
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Rules the text must pass before OK closes the dialog.
        /// </summary>
        public Collection<ValidationRule> ValidationRules
        {
            get { return m_ValidationRules; }
        }

        private readonly Collection<ValidationRule> m_ValidationRules = new Collection<ValidationRule>();

        #endregion

        #region Handlers

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (ValidationRule rule in m_ValidationRules)
            {
                ValidationResult result = rule.Validate(Value, CultureInfo.CurrentCulture);
                if (!result.IsValid)
                {
                    tbError.Text = (result.ErrorContent != null) ? result.ErrorContent.ToString() : string.Empty;
                    return;
                }
            }
            this.DialogResult = true;
        }

        #endregion
    }
}
