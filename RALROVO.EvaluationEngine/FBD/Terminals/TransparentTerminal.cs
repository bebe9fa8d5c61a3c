using System;
using System.Xml;

namespace RALROVO.EvaluationEngine.FBD.Terminals
{
	/// <summary>
	/// Summary description for TransparentTerminal.
	/// </summary>
	public class TransparentTerminal : Terminal
	{
		/// <summary>
		/// Most inner terminal.
		/// </summary>
		private Terminal m_inner_terminal;

		/// <summary>
		/// Parent node of this terminal.
		/// </summary>
		private FunctionNode m_parent_node;

		/// <summary>
		/// Get most inner terminal that is enveolped in one or more 
		/// transparent envelopes.
		/// </summary>
		public Terminal InnerTerminal
		{
			get {return m_inner_terminal;}
		}

		/// <summary>
		/// Get array of allowed connection types. This properties
		/// simply reads data from InnerTerminal.
		/// </summary>
		public override Type [] AllowedConnectionTypes 
		{
			// Every override below forwards to the innermost terminal, so changes made through the
			// envelope reach the real terminal.
			get {return m_inner_terminal.AllowedConnectionTypes;}
		}
		
		/// <summary>
		/// Get parent node of this terminal.
		/// </summary>
		public override FunctionNode ParentNode 
		{
			get {return m_parent_node;}
		}
	
		/// <summary>
		/// Get/set GUID that references variable timed access connected to this terminal.
		/// This properties works with InnerTerminal.
		/// </summary>
		public override Guid VariableAccessGUID 
		{
			get {return m_inner_terminal.VariableAccessGUID;}
			set {m_inner_terminal.VariableAccessGUID = value;}
		}
	
		/// <summary>
		/// Get/set status of the terminal (enabled, disabled, ...).
		/// This properties works with InnerTerminal.
		/// </summary>
		public override TerminalStatus Status 
		{
			get {return m_inner_terminal.Status;}
			set {m_inner_terminal.Status = value;}
		}

		/// <summary>
		/// Get presence of the variable on the terminal.
		/// This properties works with InnerTerminal.
		/// </summary>
		public override TerminalPresence Presence 
		{
			get {return m_inner_terminal.Presence;}
		}

		/// <summary>
		/// Get variable related to this terminal.
		/// This properties works with InnerTerminal.
		/// </summary>
		public override RALROVO.EvaluationEngine.FBD.Variables.IVariable Variable 
		{
			get {return m_inner_terminal.Variable;}
		}

		/// <summary>
		/// Get/set attached variable. Attached variable is variable connected
		/// directly to an instance of a node.
		/// Attached variable present copy of a pointer to variable and different
		/// node can share same variable.
		/// 
		/// This properties works with InnerTerminal.
		/// </summary>
		public override RALROVO.EvaluationEngine.FBD.Variables.IVariable AttachedVariable 
		{
			get {return m_inner_terminal.AttachedVariable;}
			set {m_inner_terminal.AttachedVariable = value;}
		}

		/// <summary>
		/// Get/set default value of a terminal. Default value present copy
		/// of variable which is not directly connected to one instance of
		/// a node. That variable can be shared between different instances
		/// of same node in order to save memory.
		/// 
		/// This properties works with InnerTerminal.
		/// </summary>
		public override RALROVO.EvaluationEngine.FBD.Variables.IVariable DefaultValue 
		{
			get {return m_inner_terminal.DefaultValue;}
			set {m_inner_terminal.DefaultValue = value;}
		}

		/// <summary>
		/// Constructor. Initialize member variables.
		/// </summary>
		/// <param name="inner_terminal">Pointer to most inner terminal.</param>
		/// <param name="envelope_name">Name of the terminal where envelope is defined.</param>
		/// <param name="real_parent_node">Parent node of HIDDEN terminal.</param>
		public TransparentTerminal(Terminal inner_terminal, 
								   string envelope_name, 
								   FunctionNode real_parent_node) 
		{
			m_inner_terminal = inner_terminal;
			m_name = envelope_name;
			m_parent_node = real_parent_node;
		}
		
		/// <summary>
		/// Function overloading the base class. Function will add the opening
		/// tag of every transparent terminal added (<TransparentTerminal Name="x"/>)
		/// and it will call the SaveToXML of the real terminal and it will close
		/// the tag.
		/// </summary>
		/// <param name="text_writer">XML Tex writer object.</param>
		/// <param name="trim_start">Trim start characters.</param>
		public override void SaveToXML(XmlWriter text_writer, string trim_start)
		{
			text_writer.WriteStartElement("TransparentTerminal");

			text_writer.WriteAttributeString("Name", m_name);
			
			Terminal terminal = Terminal.SafeTypeCastToBasicTerminal(m_inner_terminal);

			// The inner terminal is saved with the envelope prefix appended to trim_start. For a
			// name "a.b.x" whose inner terminal is named "x", the prefix passed on is "a.b.". If
			// the inner name does not occur in m_name, LastIndexOf returns -1 and Substring
			// throws.
			terminal.SaveToXML(text_writer, trim_start + m_name.Substring(0, m_name.LastIndexOf(terminal.Name)));

			text_writer.WriteEndElement();
		}

		public string GetDottedPathToInnerTerminal()
		{
			// This returns everything before the last dot, so "a.b.x" gives "a.b". A name without
			// a dot makes LastIndexOf return -1 and Substring throw.
			return m_name.Substring(0, m_name.LastIndexOf("."));
		}
	}
}
