using System.Collections;

using RALROVO.JalmeDor.SCADA.Runtime.Shared.Plugins;
using RALROVO.EvaluationEngine.FBD.Platforms;



namespace RALROVO.EvaluationEngine.FBD
{
	/// <summary>
	/// Container class for a single compiler message.
	/// </summary>
	public struct CompilerMessage
	{
		// message IDs - errors
		public const string CME_MISSING_INPUT_CONNECTION = "E001";
		/// <summary>
		/// Error IDs start with E and warning IDs with W; each ID pairs with the template of the
		/// same suffix below.
		/// </summary>
		public const string CME_MISSING_PARAM_CONNECTION = "E002";
		public const string CME_INPUT_CONNECTION_BAD_TYPE = "E003";
		public const string CME_PARAM_CONNECTION_BAD_TYPE = "E004";
		public const string CME_VARIABLE_WRITTEN_MORE_THAN_ONCE = "E100";

		// message templates - errors
		public const string CMTE_MISSING_INPUT_CONNECTION =
			"The input {0} must be connected.";
		/// <summary>
		/// Each template takes one argument, {0}, the input, parameter, variable or node name.
		/// </summary>
		public const string CMTE_MISSING_PARAM_CONNECTION =
			"The parameter {0} must be connected.";
		public const string CMTE_INPUT_CONNECTION_BAD_TYPE =
			"The input {0} is connected to an output with incompatibile type.";
		public const string CMTE_PARAM_CONNECTION_BAD_TYPE =
			"The parameter {0} is connected to an output with incompatibile type.";
		public const string CMTE_VARIABLE_WRITTEN_MORE_THAN_ONCE =
			"The variable \"{0}\" must not be connected more than once.";

		// message IDs - warnings
		public const string CMW_AUTOMATIC_OUTPUT_VARIABLE_ON_THE_RIGHT_SIDE = "W001";
		public const string CMW_OBSOLETE_NODE_USED = "W002";
		public const string CMW_COLLIDING_VARIABLE_NAMES = "W003";

		// message templates - warnings
		public const string CMTW_AUTOMATIC_OUTPUT_VARIABLE_ON_THE_RIGHT_SIDE =
			"The variable \"{0}\" should not appear among the outputs.";
		public const string CMTW_OBSOLETE_NODE_USED =
			"The node \"{0}\" is obsolete. Consider its replacement.";
		public const string CMTW_COLLIDING_VARIABLE_NAMES =
			"The name of the variable \"{0}\" is not unique.";

		/// <summary>
		/// Message type (error, warning, hint).
		/// </summary>
		public CompilerMessageType MessageType;

		/// <summary>
		/// Message ID.
		/// </summary>
		public string ID;

		/// <summary>
		/// Message text.
		/// </summary>
		public string Message;

		/// <summary>
		/// Reference to the node where the message occurred.
		/// </summary>
		public FunctionNode Node;

		/// <summary>
		/// Number of the schema or "N/A" if the message is not related to any schema.
		/// </summary>
		public string Schema;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message_type">Message type (error, warning, hint).</param>
		/// <param name="id">Message ID.</param>
		/// <param name="message">Message text.</param>
		/// <param name="node">Reference to the node where the message occurred.
		/// It may be null.</param>
		public CompilerMessage(
			CompilerMessageType message_type, string id,
			string message, FunctionNode node)
		{
			// A struct constructor must assign every field, including Schema below.
			MessageType = message_type;
			ID = id;
			Message = message;
			// Node may be null when the message is not tied to any node.
			Node = node;

			// extract the schema number from the node
			if (node != null)
				Schema = node.VariableNamePrefix;
			else
				Schema = "N/A";
		}
	}

	/// <summary>
	/// Container class for a collection of the compiler messages (errors,
	/// warnings, hints).
	/// </summary>
	public class CompilerResults : System.Collections.IEnumerable
	{
		/// <summary>
		/// Collection of the messages.
		/// </summary>
		private System.Collections.ArrayList m_results;

		/// <summary>
		/// Constructor.
		/// </summary>
		public CompilerResults()
		{
			// allocate the resources
			m_results = new ArrayList();
		}

		/// <summary>
		/// Adds a message to the collection.
		/// </summary>
		/// <param name="message">Message to be added.</param>
		public void AddMessage(CompilerMessage message)
		{
			// Messages keep the order they are added, which is the order enumeration returns.
			m_results.Add(message);
		}

		/// <summary>
		/// Returns the number of errors, warnings and hints.
		/// </summary>
		public void GetStatistics(out int errors, out int warnings, out int hints)
		{
			// init the counters
			errors = warnings = hints = 0;

			// process all the messages
			foreach (CompilerMessage msg in m_results)
			{
				// check which type the message is and increment the related counter
				if (msg.MessageType == CompilerMessageType.Error)
					errors++;
				else if (msg.MessageType == CompilerMessageType.Warning)
					warnings++;
				else if (msg.MessageType == CompilerMessageType.Hint)
					hints++;
			}
		}

		/// <summary>
		/// Returns the enumerator to enumerate compiler messages.
		/// </summary>
		/// <returns>Enumerator.</returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			// The returned enumerator fails if messages are added while enumerating.
			return m_results.GetEnumerator();
		}

	}
}
