/*
 * Describes compiler diagnostics for function block programs and collects them. CompilerMessage
 * pairs a message type, a code from the constants below and a text with the node it concerns.
 * CompilerResults keeps these messages in the order they were added and counts them by type.
 */
using System.Collections;

namespace RALROVO.EvaluationEngine.FBD
{
	public struct CompilerMessage
	{
		#region program compilation erros IDs
		/// <summary>
		/// Error codes begin with E and warning codes begin with W. Each code has a matching text
		/// template below that takes one {0} argument.
		/// </summary>
		public const string CME_MISSING_INPUT_CONNECTION="E001";
		public const string CME_MISSING_PARAM_CONNECTION="E002";
		public const string CME_INPUT_CONNECTION_BAD_TYPE="E003";
		public const string CME_PARAM_CONNECTION_BAD_TYPE="E004";
		public const string CME_VARIABLE_WRITTEN_MORE_THAN_ONCE="E100";		
		#endregion

		#region program compilation erros text templates
		public const string CMTE_MISSING_INPUT_CONNECTION="The input {0} must be connected.";
		public const string CMTE_MISSING_PARAM_CONNECTION="The parameter {0} must be connected.";
		public const string CMTE_INPUT_CONNECTION_BAD_TYPE="The input {0} is connected to an output with incompatibile type.";
		public const string CMTE_PARAM_CONNECTION_BAD_TYPE="The parameter {0} is connected to an output with incompatibile type.";
		public const string CMTE_VARIABLE_WRITTEN_MORE_THAN_ONCE="The variable \"{0}\" must not be connected more than once.";
		#endregion

		#region program compilation warnings IDs
		public const string CMW_AUTOMATIC_OUTPUT_VARIABLE_ON_THE_RIGHT_SIDE="W001";
		public const string CMW_OBSOLETE_NODE_USED="W002";
		public const string CMW_COLLIDING_VARIABLE_NAMES="W003";
		#endregion

		#region program compilation warnings text templates
		public const string CMTW_AUTOMATIC_OUTPUT_VARIABLE_ON_THE_RIGHT_SIDE="The variable \"{0}\" should not appear among the outputs.";
		public const string CMTW_OBSOLETE_NODE_USED="The node \"{0}\" is obsolete. Consider its replacement.";
		public const string CMTW_COLLIDING_VARIABLE_NAMES="The name of the variable \"{0}\" is not unique.";
		#endregion

		public CompilerMessageType MessageType;
		public string ID;
		public string Message;
		public FunctionNode Node;
		public string Schema;

		public CompilerMessage(CompilerMessageType message_type, string id, string message, FunctionNode node)
		{
			MessageType = message_type;
			ID = id;
			Message = message;
			Node = node;
			// Schema is copied from the node's variable name prefix. A null node gives the literal
			// "N/A" instead of reading from null.
			if(node!=null){
				Schema = node.VariableNamePrefix;
			}
			else{
				Schema = "N/A";
			}
		}
	}

	/// <summary>
	/// Holds the list of compilation messages
	/// </summary>
	public class CompilerResults : IEnumerable
	{
		/// <summary>
		/// Stores CompilerMessage values boxed in an ArrayList, and enumeration returns them in
		/// insertion order.
		/// </summary>
		ArrayList m_results;

		public CompilerResults()
		{
			m_results = new ArrayList();
		}

		public void AddMessage(CompilerMessage message)
		{
			m_results.Add(message);
		}

		/// <summary>
		/// Function calculates number of messages for each type
		/// </summary>
		public void GetStatistics(out int errors, out int warnings, out int hints)
		{
			// All three counters are reset first. Messages of any other type are counted in none
			// of them.
			errors=warnings=hints=0;
			// For example, two errors and one hint give errors=2, warnings=0 and hints=1.
			foreach(CompilerMessage m in m_results){
				if(m.MessageType==CompilerMessageType.Error){
					errors++;
				}
				else if(m.MessageType==CompilerMessageType.Warning){
					warnings++;
				}
				else if(m.MessageType==CompilerMessageType.Hint){
					hints++;
				}
			}
		}

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return m_results.GetEnumerator();
		}

		#endregion
	}
}
