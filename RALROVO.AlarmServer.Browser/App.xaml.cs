using System.Windows;

namespace RALROVO.AlarmServer.Browser
{
    /// <summary>
    /// The Alarm Server Browser: its main window is the first window, which every dialog takes as
    /// its owner.
    /// </summary>
    public partial class App : Application
    {
    }
}
