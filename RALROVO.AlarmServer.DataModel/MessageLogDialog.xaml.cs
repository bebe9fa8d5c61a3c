/*
 * Hosts the message log control ucMessageLog and passes either a time period, or a period plus an
 * alarm point id filter, straight through to it.
 */
using System.Windows;
using RALROVO.Controls.Wpf;

namespace RALROVO.AlarmServer.DataModel
{
    public partial class MessageLogDialog : IconlessWindow
    {
        public MessageLogDialog()
        {
            this.InitializeComponent();
        }

        public void SetTimePeriod(TimePeriod timePeriod)
        {
            ucMessageLog.SelectedTimePeriod = timePeriod;
        }

        public void SetAlarmPointIdsFilter(TimePeriod timePeriod, string alarmPointIdsFilter)
        {
            ucMessageLog.SetAlarmPointIdsFilter(timePeriod, alarmPointIdsFilter);
        }
    }
}
