/*
 * Wraps one variable image in a reference-type holder that exposes it through a public field.
 */
using RALROVO.SoftPLC.DataAccess.RemoteAccess;

namespace RALROVO.SoftPLC.DataAccess.Client {
    class UnsettableVariableItem {
        public VariableImage VarImage;
        public UnsettableVariableItem (VariableImage image) {
            VarImage = image;
        }
    }
}
