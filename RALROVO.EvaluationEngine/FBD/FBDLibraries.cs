using System;
using System.Collections;
using System.Security;
using System.Runtime.InteropServices;
using RALROVO.EvaluationEngine.FBD.Terminals;
using RALROVO.EvaluationEngine.FBD.UI;


namespace RALROVO.EvaluationEngine.FBD
{
	/// <summary>
	/// Message type
	/// </summary>
	public enum CompilerMessageType
	{
		/// <summary>
		/// Message is a text message
		/// </summary>
		Text,
		/// <summary>
		/// Message is an error
		/// </summary>
		Error,
		/// <summary>
		/// Message is a warning
		/// </summary>
		Warning,
		/// <summary>
		/// Message is a hint
		/// </summary>
		Hint
	}

	/// <summary>
	/// Determines the reason for the initialization code generation 
	/// </summary>
	public enum InitializationReason
	{
		/// <summary>
		/// Called before the compilation starts. 
		/// This means the variables are not available at this point. The Evaluation component provides variables in the consecutive method calls
		/// </summary>
		Compile,
		/// <summary>
		/// Called before the evaluation starts. 
		/// This means the variables for this runtime instance are available.
		/// </summary>
		ProgramStart
	}

	/// <summary>
	/// Structure used to create the newly compiled nodes within <seealso cref="IFBDLibraryAccessor.CreateNode"/> function context.
	/// </summary>
	public struct NodeCreationParameters
	{
		/// <summary>
		/// Manipulation plugin manager. Use the local instance threads manipulation method.
		/// </summary>
		public BoxPluginsManipulation BoxManipulation;
		/// <summary>
		/// Evaluation engine.
		/// </summary>
		public Evaluation Engine;
	}

	/// <summary>
	/// Function block library accessor interface.
	/// </summary>
	public interface IFBDLibraryAccessor : IEnumerable
	{
		/// <summary>
		/// Function block library name.
		/// </summary>
		string LibraryName
		{
			get;
		}

		/// <summary>
		/// Function block library GUID.
		/// </summary>
		Guid LibraryGUID
		{
			get;
		}

		/// <summary>
		/// Gets the function box description based on its group, name or by node instance.
		/// </summary>
		/// <param name="group">Group identification.</param>
		/// <param name="name">Function block name.</param>
		/// <returns>The function block description.</returns>
		FBDDescription GetFBD(string group, string name);

		/// <summary>
		/// Gets the function box description based on its group, name or by node instance.
		/// </summary>
		/// <param name="node">Node instance.</param>
		/// <returns>The function block description.</returns>
		FBDDescription GetFBD(FunctionNode node);

		/// <summary>
		/// Create the node (function box) instance conforming to the node description.
		/// </summary>
		/// <param name="type_name">Node name.</param>
		/// <param name="guid">Node instance GUID identification.</param>
		/// <returns>Created FB node.</returns>
		FunctionNode CreateNode(string type_name, Guid guid);

	}

	/// <summary>
	/// Requests saving after the specified delay.
	/// </summary>
	public delegate void SetSaveRequestDelegate(TimeSpan save_delay);

	/// <summary>
	/// Type of the function block terminal.
	/// </summary>
	public enum TerminalType
	{
		/// <summary>
		/// Input terminals.
		/// </summary>
		Inputs,
		/// <summary>
		/// Output terminals.
		/// </summary>
		Outputs,
		/// <summary>
		/// Parameter terminals.
		/// </summary>
		Parameters
	}
}
