using System;
using RALROVO.EvaluationEngine.FBD.Variables;

namespace RALROVO.EvaluationEngine.FBD.Terminals
{
	/// <summary>
	/// Represents class for terminals with limited set of connections.
	/// </summary>
	public class SlaveTerminal : Terminal
	{
        #region Private members

        private BoolNegatorVariable m_negated_value;
        private Boolean m_negated;
        private Boolean m_attached_indirectly;
        #endregion
        #region Public properties

        public Boolean Negated
        {
            get { return m_negated; }
            set { m_negated = value; }
        }

        /// <summary>
        /// This property indicates that the node connected to this terminal is
        /// attached to its inner terminal, not this one.
        /// For transparent nodes should be set to false here and true in the inner terminal.
        /// </summary>
        public Boolean AttachedIndirectly
        {
            get { return m_attached_indirectly; }
            set { m_attached_indirectly = value; }
        }

        #endregion
        #region Construction

        public SlaveTerminal(TerminalParameters parameters) : base (parameters)
		{
			m_negated_value = null;
			m_negated = false;
			m_attached_indirectly = false;
        }

        #endregion

        #region Variable access

        public override IVariable Variable
        {
            get
            {
                // A negated terminal returns the negator, which stays null until
                // CreateTransformationVariables has run.
                if (m_negated)
                    return m_negated_value;
                else
                    return base.Variable;
            }
        }

        #endregion

        #region Transformation variables

        public override void CreateTransformationVariables()
        {
            // Must be called again after Negated or the attached variable changes, or Variable
            // keeps returning a stale or null negator.
            if (m_negated && this.AttachedVariable != null)
            {
                m_negated_value = new BoolNegatorVariable(this.AttachedVariable);
            }
            else
            {
                m_negated_value = null;
            }
        }

        #endregion
    }
}
