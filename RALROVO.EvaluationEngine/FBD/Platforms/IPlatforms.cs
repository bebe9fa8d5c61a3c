using System;
using RALROVO.EvaluationEngine.FBD.Terminals;

namespace RALROVO.EvaluationEngine.FBD.Platforms
{
	/// <summary>
	/// Implementation of the platform interface.
	/// </summary>
	public interface IPlatform
	{
		/// <summary>
		/// Global ondentification.
		/// </summary>
		Guid GUID
		{
			get;
		}
		/// <summary>
		/// Platform name.
		/// </summary>
		string Name
		{
			get;
		}
		/// <summary>
		/// Platform details description.
		/// </summary>
		string Description
		{
			get;
		}
		/// <summary>
		/// Interface for obtaining platform details.
		/// </summary>
		ICapabilities Capabilities
		{
			get;
		}
	}

	/// <summary>
	/// Description of the platform capability. 
	/// </summary>
	public interface ICapabilities
	{

		/// <summary>
		/// Evaluates whether the platform supports the given function node name.
		/// </summary>
		/// <param name="node_type_name">The name of the function block, i.e. the type of the node represented with the function blcok.</param>
		/// <returns>True if the function node is supported by the platform, false otherwise.</returns>
		bool SupportsFunctionNode(string node_type_name);
		
		/// <summary>
		/// The information whether the platform supports only simplified login method (without the access rights check), or whether the platform is smart enough to evaluate the access rights. 
		/// </summary>
		bool OnlySimplifiedLoginAvailable
		{
			get;
		}
		/// <summary>
		/// Evaluates whether the platform supports the given TCP/IP message. Sep. by , in the returned string. 
		/// </summary>
		/// <param name="message_type_name">The type string of the message to be evaluated.</param>
		/// <returns>True if TCP/IP communication with the message type is supported, false otherwise.</returns>
		bool SupportsTCPCommunicationMessage(string message_type_name);

		/// <summary>
		/// Maximum length of the variable GUIDs, that can be used in the Read Block Data TCP message.
		/// </summary>
		int MaxRequestDataLen
		{
			get;
		}
		/// <summary>
		/// Maximum length of the variable (with their GUIDs), that can be used in the Read/Write Block Data message.
		/// </summary>
		int MaxSetValuesLen
		{
			get;
		}
	}
}
