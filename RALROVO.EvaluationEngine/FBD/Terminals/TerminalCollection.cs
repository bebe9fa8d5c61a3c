using System;
using System.Collections;

namespace RALROVO.EvaluationEngine.FBD.Terminals
{
	/// <summary>
	/// Collection of terminals that node internally has. Collection is simply
	/// based on Hash, but is enveloped in this class in order to be able to
	/// use overloaded indexer and neat interface.
	/// </summary>	
	public class TerminalCollection : IEnumerable
	{
		/// <summary>
		/// Terminals ordered by their order properties.
		/// </summary>
		private ArrayList m_terminals_list;

		/// <summary>
		/// Terminals accessed by their names.
		/// </summary>
		private Hashtable m_terminals;

		/// <summary>
		/// Object used for synchronized access to this collection
		/// of terminals.
		/// </summary>
		public object SyncRoot
		{
			get {return m_terminals.SyncRoot;}
		}

		/// <summary>
		/// Array of terminals. All terminals are ordered by their
		/// order properties.
		/// </summary>
		public ArrayList TerminalsList {
			get {return m_terminals_list;}
		}

		/// <summary>
		/// Get length of the terminals list.
		/// </summary>
		public int TerminalsListLength
		{
			get {return m_terminals_list.Count;}
		}
		
		/// <summary>
		/// Count of the terminals in this colletion.
		/// </summary>
		public int Count
		{
			get {return m_terminals.Count;}
		}
		
		/// <summary>
		/// Overloaded indexer for accessing the terminals in this
		/// collection. Indexer can access the terminal by name.
		/// </summary>
		public Terminal this[string name]
		{
			get {return m_terminals[name] as Terminal;}
		}


		/// <summary>
		/// Contructor. Creates the hash.
		/// </summary>
		public TerminalCollection() 
		{
			// The hashtable is wrapped for synchronized access, but the ordered list is a plain
			// ArrayList, so SyncRoot only covers the name lookup.
			m_terminals = Hashtable.Synchronized(new Hashtable());
			m_terminals_list = new ArrayList();
		}

		/// <summary>
		/// Add terminal to terminal collection.
		/// </summary>
		/// <param name="terminal">Terminal object.</param>
		public void AddTerminal(Terminal terminal)
		{				
			// add terminals to ordered list of terminals
			terminal.TerminalOrder = this.m_terminals_list.Count;

			// Adding to the hashtable first means a duplicate name throws ArgumentException before
			// the list is touched, so the two stores stay consistent.
			this.m_terminals.Add(terminal.Name, terminal);
			this.m_terminals_list.Add(terminal);
		}

		/// <summary>
		/// Remove terminal from terminal collection.
		/// </summary>
		/// <param name="terminal_name">Terminal name.</param>
		public void RemoveTerminal(string terminal_name)
		{
			// An unknown name yields null here and the call does nothing.
			Terminal terminal = m_terminals[terminal_name] 
							  as Terminal;

			if(terminal!=null)
			{
				m_terminals.Remove(terminal_name);
				this.m_terminals_list.Remove(terminal);
			}
		}
	
		/// <summary>
		/// Overloaded function taken from IEnumerable interface.
		/// Returns hashtable enumerator.
		/// </summary>
		public IEnumerator GetEnumerator()
		{		
			// Enumeration yields DictionaryEntry pairs in hash order, not terminal order; use
			// TerminalsList for ordered access.
			return m_terminals.GetEnumerator();
		}
	}
}
