/*
 * Holds an alarm server configuration and two History objects, exposed as History and
 * ActualAlarms; the setters only store the value and raise no property change notification.
 */
using RALROVO.DataModel;

namespace RALROVO.AlarmServer.DataModel.Data
{
	public class AlarmServerBrowser : DataModelBase
	{
		private AlarmServerConfiguration m_AlarmServerConfiguration;
		private History m_History;
		private History m_ActualAlarms;

		public AlarmServerConfiguration AlarmServerConfiguration 
		{
			get
			{
				return m_AlarmServerConfiguration;
			}
			set
			{
				m_AlarmServerConfiguration = value;
			}
		}
		public History History 
		{
			get
			{
				return m_History;
			}
			set
			{
				m_History = value;
			}
		}
		public History ActualAlarms 
		{
			get
			{
				return m_ActualAlarms;
			}
			set
			{
				m_ActualAlarms = value;
			}
		}
	}
}
