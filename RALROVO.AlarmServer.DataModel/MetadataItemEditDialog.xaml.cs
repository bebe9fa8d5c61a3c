using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RALROVO.AlarmServer.DataModel.View;
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.Controls.Wpf;

namespace RALROVO.AlarmServer.DataModel
{
    public partial class MetadataItemEditDialog : IconlessWindow
    {
        public MetadataItemViewModel MetadataItem { get; set; }

        public IEnumerable<string> Keys { get { return MetadataKeys.Collection; } }

        public MetadataItemEditDialog()
        {
            this.InitializeComponent();
            // MetadataItem is set by the caller after construction and raises no change, so the
            // bindings resolve once the window is loaded.
            this.Loaded += (sender, e) => this.DataContext = this;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Pushes the typed key and value into MetadataItem before closing, whatever update
            // trigger the bindings declare. Closing any other way skips this.
            cb_Key.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
            tb_Value.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            DialogResult = true;
            this.Close();
        }
    }
}
