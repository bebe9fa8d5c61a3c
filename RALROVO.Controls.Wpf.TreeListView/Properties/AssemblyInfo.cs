using System.Windows;

// The default styles of TreeListView and TreeListViewItem are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
