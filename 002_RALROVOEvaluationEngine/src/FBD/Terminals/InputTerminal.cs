/*
 * Marks a terminal as an input; all behaviour, including optional negation, comes unchanged from
 * SlaveTerminal.
 */
using RALROVO.EvaluationEngine.FBD.Variables;

namespace RALROVO.EvaluationEngine.FBD.Terminals
{
	public class InputTerminal : SlaveTerminal
	{
        #region Construction

        public InputTerminal(TerminalParameters parameters)
            : base(parameters)
        {
        }

        #endregion
    }
}
