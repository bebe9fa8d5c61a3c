/*
 * Abstract descriptor for one kind of function node. Its group, name, description, help keyword,
 * help file and activation settings are set once in the constructor and exposed read-only.
 * Subclasses supply CreateInstance, which builds a node from a Guid, and TypeEquals, which tests a
 * given node.
 */
using System;

namespace RALROVO.EvaluationEngine.FBD
{
	public abstract class FBDDescription
	{
		private string m_group;
		private string m_name;
		private string m_description;
		private string m_help_keyword;
		private string m_help_file;
		private NodeActivation m_node_activation;

		public string Group
		{
			get
			{
				return m_group;
			}
		}

		public string Name
		{
			get
			{
				return m_name;
			}
		}

		public string Description
		{
			get
			{
				return m_description;
			}
		}

		public string HelpKeyword
		{
			get
			{
				return m_help_keyword;
			}
		}

		public string HelpFile
		{
			get
			{
				return m_help_file;
			}
		}

		public NodeActivation NodeActivation
		{
			get
			{
				return m_node_activation;
			}
		}

		/// <summary>
		/// No argument is checked, so each may be null and is stored exactly as passed.
		/// </summary>
		public FBDDescription(
			string group, 
			string name,
			string description,
			string help_keyword,
			string help_file,
			NodeActivation node_activation
			)
		{	
			m_group = group;
			m_name = name;
			m_description = description;
			m_help_keyword = help_keyword;
			m_help_file = help_file;
			m_node_activation = node_activation;
		}

		/// <summary>
		/// Returns only the name, so a null name gives null here.
		/// </summary>
		public override string ToString()
		{
			return m_name;
		}

		public abstract FunctionNode CreateInstance(Guid guid);

		public abstract bool TypeEquals(FunctionNode node);
	}
}
