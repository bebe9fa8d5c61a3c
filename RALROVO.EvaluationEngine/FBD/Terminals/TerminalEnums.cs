using RALROVO.EvaluationEngine.FBD.Variables;

namespace RALROVO.EvaluationEngine.FBD.Terminals
{
	/// <summary>
	/// Output terminal mode.
	/// </summary>
	public enum OutputMode
	{
		/// <summary>
		/// Output value is evaluated automatically.
		/// </summary>
		Automatic,
		/// <summary>
		/// Output value is set manually.
		/// </summary>
		Manual
	}

	/// <summary>
	/// Notified about the terminal status change.
	/// </summary>
	public delegate void StatusChangedDelegate(Terminal terminal, TerminalStatus new_status);

	/// <summary>
	/// Terminal presence restriction.
	/// </summary>
	public enum TerminalPresence
	{
		/// <summary>
		/// Only the default terminals are present.
		/// </summary>
		OnlyDefault,
		/// <summary>
		/// Terminal presence is not restricted.
		/// </summary>
		NotRestricted
	}

	/// <summary>
	/// Terminal status.
	/// </summary>
	public enum TerminalStatus
	{
		/// <summary>
		/// Terminal is disabled.
		/// </summary>
		Disabled,
		/// <summary>
		/// Terminal is enabled.
		/// </summary>
		Enabled
	}

	/// <summary>
	/// Notified about the variable connected to the terminal has been changed.
	/// </summary>
	public delegate void VariableChangedDelegate(Terminal terminal, IVariable new_variable);
}
