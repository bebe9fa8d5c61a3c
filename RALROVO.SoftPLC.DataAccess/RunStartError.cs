/*
 * Holds one message from the array that Run returns when starting the engine.
 */
namespace RALROVO.SoftPLC.DataAccess {
    public struct RunStartError {
        public string Error;
    }
}
