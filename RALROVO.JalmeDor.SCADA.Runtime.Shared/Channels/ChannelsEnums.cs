namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Channels
{
}
