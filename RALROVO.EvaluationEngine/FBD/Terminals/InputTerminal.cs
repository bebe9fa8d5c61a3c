/*
 * An input terminal that adds nothing to SlaveTerminal and passes its construction parameters
 * straight to the base.
 */
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;


using RALROVO.EvaluationEngine.FBD.Variables;


namespace RALROVO.EvaluationEngine.FBD.Terminals
{
    public class InputTerminal : SlaveTerminal
    {
        public InputTerminal( TerminalParameters parameters ) :
            base( parameters )
        {
        }
    }
}
