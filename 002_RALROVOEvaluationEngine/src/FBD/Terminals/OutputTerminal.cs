using System;
using RALROVO.EvaluationEngine.FBD.Variables;

namespace RALROVO.EvaluationEngine.FBD.Terminals
{
    /// <summary>
    /// Represents class for terminals able to set defaults and connect to variables of other nodes.
    /// </summary>
	public class OutputTerminal : Terminal
	{
        #region Private members

        /// <summary>
        /// Master terminals set their value to defaults when unvired,.
        /// This is not good for all terminals, so we need switch for that.
        /// </summary>
        private Boolean m_essential;

        /// <summary>
        /// Registered by VariablesStorage under the origin OutputMode.
        /// </summary>
        private Int64Variable m_output_mode;

        #endregion
        #region Public properties

        public Boolean Essential
        {
            get { return m_essential; }
            set { m_essential = value; }
        }

        /// <summary>
        /// Mode of manual/automatic setting of the variable. Used by alarm indicator outputs
        /// and from SFC via AS commands to set the terminal variable.
        /// </summary>
        public Int64Variable OutputMode
        {
            get { return m_output_mode; }
            set { m_output_mode = value; }
        }
        #endregion

        #region Construction

        public OutputTerminal(TerminalParameters parameters): base(parameters)
		{
            m_essential = false;
            // Named "<terminal>_man_mode" with an initial value of 0.
            m_output_mode = new Int64Variable(parameters.Name + "_man_mode", "", 0, parameters.ParentNode);
            // Marked as current and good from the start, so the mode can be read before anything
            // writes it.
            m_output_mode.ValueAttrs = ValueAttributes.NowAndGood;
        }

        #endregion
    }
}
