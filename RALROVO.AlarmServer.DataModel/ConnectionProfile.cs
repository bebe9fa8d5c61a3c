using RALROVO.Core.Persistence.Serialization;
using RALROVO.Dialogs.Wpf;

namespace RALROVO.AlarmServer.DataModel
{
    /// <summary>
    /// A named set of server connections that the user picks from in the download and upload dialogs:
    /// one identity each for the alarm server, the domain server and the SCADA server.
    /// </summary>
    [SerializationGuid("6B0E93D4-27A8-4C1F-8D5E-F41A7C3B9E02")]
    public class ConnectionProfile : RALROVO.Dialogs.Wpf.ConnectionProfile
    {
        /// <summary>
        /// Where and as whom the profile connects to the alarm server.
        /// </summary>
        public ServerIdentity AlarmServerIdentity
        {
            get { return GetOrAddServerIdentity("AlarmServer"); }
        }

        /// <summary>
        /// Where and as whom the profile connects to the domain server.
        /// </summary>
        public ServerIdentity DomainServerIdentity
        {
            get { return GetOrAddServerIdentity("DomainServer"); }
        }

        /// <summary>
        /// Where and as whom the profile connects to the SCADA server.
        /// </summary>
        public ServerIdentity SCADAServerIdentity
        {
            get { return GetOrAddServerIdentity("SCADAServer"); }
        }
    }
}
