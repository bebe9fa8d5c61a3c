/*
 * Holds an alarm point id copied from its configuration element; a null element throws in the
 * constructor.
 */
namespace RALROVO.AlarmServer.DataModel.AppConfig
{
    public class AlarmPoint
    {
        private string m_Id;

        public string Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        public AlarmPoint(RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements.AlarmPoint alarmPoint)
        {
            Id = alarmPoint.Id;
        }
    }
}
