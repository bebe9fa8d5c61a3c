using System.Windows;
using System.Windows.Controls;
using RALROVO.AlarmServer.DataModel.View;
using RALROVO.DataModel;

namespace RALROVO.AlarmServer.Editor
{
    /// <summary>
    /// The Alarm Server Editor's main window: a menu of the view model's commands over the editor
    /// control; the title follows the view model's.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            AlarmServerEditor alarmServerEditor = (AlarmServerEditor)this.ucAlarmServerEditor.DataContext;
            // The menu raises the commands from outside the control, so the window binds them too.
            // SelectItem needs the node to select as its parameter, which only the grids give.
            foreach (CommandModel commandModel in alarmServerEditor.Commands)
            {
                this.CommandBindings.Add(commandModel.CreateCommandBinding(alarmServerEditor));
                if (commandModel != alarmServerEditor.SelectItem)
                {
                    this.mCommands.Items.Add(new MenuItem { Command = commandModel.Command });
                }
            }
        }
    }
}
