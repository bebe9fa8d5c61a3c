/*
 * Single-method contract whose implementers define what UpdateSource writes back.
 */
namespace RALROVO.AlarmServer.DataModel
{
    public interface IUpdateSource
    {
        void UpdateSource();
    }
}
