/*
 * Enumerates the outcomes of a fullscreen alarm window; Unknown is the zero default.
 */
namespace RALROVO.AlarmServer.DataModel
{
    public enum AlarmFullscreenWindowResult
    {
        Unknown,
        Acknowledge,
        AcknowledgeAll,               
        Cancel,
        CancelAll,
        Postpone
    }
}
