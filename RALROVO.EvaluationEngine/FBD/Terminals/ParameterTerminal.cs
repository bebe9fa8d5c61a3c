/*
 * A parameter terminal that adds no behaviour of its own to SlaveTerminal.
 */
namespace RALROVO.EvaluationEngine.FBD.Terminals
{
    public class ParameterTerminal : SlaveTerminal
    {
        public ParameterTerminal( TerminalParameters parameters ) :
            base( parameters )
        {
        }
    }
}
