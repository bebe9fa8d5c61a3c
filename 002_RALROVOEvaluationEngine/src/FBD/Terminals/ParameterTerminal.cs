/*
 * Marks a terminal as a parameter; like InputTerminal, it only forwards its constructor arguments
 * to SlaveTerminal.
 */
using RALROVO.EvaluationEngine.FBD.Variables;

namespace RALROVO.EvaluationEngine.FBD.Terminals
{
	public class ParameterTerminal : SlaveTerminal
    {
        #region Construction

        public ParameterTerminal(TerminalParameters parameters)
            : base(parameters)
        {
        }

        #endregion
    }
}
