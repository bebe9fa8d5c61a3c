using System.Windows;

namespace RALROVO.AlarmServer.Editor
{
    /// <summary>
    /// The Alarm Server Editor: its main window is the first window, which every dialog takes as
    /// its owner.
    /// </summary>
    public partial class App : Application
    {
    }
}
