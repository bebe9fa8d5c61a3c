using System.Windows;

// The default styles of the lookless controls (WorkItemControl, TabControlEx) are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
