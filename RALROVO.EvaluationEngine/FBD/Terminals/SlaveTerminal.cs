using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.EvaluationEngine.FBD.Variables;

namespace RALROVO.EvaluationEngine.FBD.Terminals
{
	/// <summary>
	/// Terminal that doesn't have its own variable, but it is connected
	/// to an exisiting Terminator transparently.
	/// </summary>
	public class SlaveTerminal: Terminal
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public SlaveTerminal(TerminalParameters parameters) :
			base(parameters)
		{
			// set the default values
			m_negated_value = null;
			// A negated terminal has no negator variable until CreateTransformationVariables runs,
			// so Variable returns null until then.
			m_negated = false;
			// Indirect attachment is only written to XML when an imported variable is present.
			m_attached_indirectly = false;
		}

		/// <summary>
		/// Negated?
		/// </summary>
		public bool Negated
		{
			// Changing the flag does not rebuild the negator; call CreateTransformationVariables
			// afterwards.
			get	{ return m_negated; }
			set	{ m_negated = value; }
		}

		/// <summary>
		/// Is indirectly attached?
		/// </summary>
		public bool AttachedIndirectly
		{
			// Only written to XML together with an imported variable.
			get { return m_attached_indirectly; }
			set { m_attached_indirectly = value; }
		}

		/// <summary>
		/// Variable of the terminal.
		/// </summary>
		public override IVariable Variable
		{
			// When negated, reads and writes go through the negator so the block sees the inverted
			// value of the attached variable.
			get
			{
				// use the negated variable if the Negated flag is set
				if (m_negated == true)
					return m_negated_value;
				else	// just use the attached variable
					return base.Variable;
			}
		}

		/// <summary>
		/// Create all needed (transmormation) variables.
		/// 
		/// This method is called when the terminal's status is
		/// RALROVO.EvaluationEngine.FBD.Terminals.TerminalStatus.AttachedToExistingTerminator since
		/// it may be needed to re-created the transmormation variables
		/// after loading them from a file.
		/// </summary>
		public override void CreateTransformationVariables()
		{
			// create the negated variable if the Negated flag is set and
			// the attached variable exists
			if (m_negated == true && this.AttachedVariable != null)
				m_negated_value = new BoolNegatorVariable(this.AttachedVariable);
			else
				m_negated_value = null;
		}

		/// <summary>
		/// The variable used for negated input control.
		/// </summary>
		private BoolNegatorVariable m_negated_value;

		/// <summary>
		/// Enables to negate the terminal value.
		/// </summary>
		private bool m_negated;

		/// <summary>
		/// For input only:
		/// Whether the variable is "directly" or indirectly attached.
		/// If the terminal is indirectly attached, then it uses the attribute "AttachedVariable".
		/// If the terminal is directly attached, then it uses the attribute "AttachedVariableGUID"
		/// to access the variable.
		/// </summary>
		private bool m_attached_indirectly;
	}
}
