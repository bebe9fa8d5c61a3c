using System;
using System.Xml;

using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.EvaluationEngine.FBD.Variables;

namespace RALROVO.EvaluationEngine.FBD.Terminals
{
	/// <summary>
	/// Abstract class representing the interface of a terminal (input or output).
	/// </summary>
	public abstract class Terminal
	{
		// parametric constructor
		public Terminal(TerminalParameters parameters)
		{
			// Every field except the access GUID and TerminalOrder comes from the parameters
			// object, which must not be null.
			m_parent_node = parameters.ParentNode;
			m_name = parameters.Name;
			m_variable = parameters.Variable;
			m_status = parameters.Status;
			m_presence = parameters.Presence;
			m_allowed_connection_types = parameters.AllowedConnectionTypes;
			m_default_value = parameters.DefaultValue;
			// Order starts at 0; the owning collection sets the real position.
			TerminalOrder = 0;
		}

		// default constructor
		protected Terminal()
		{
			// The protected default leaves the terminal disabled, unnamed and without variables.
			m_parent_node = null;
			m_name = "";
			m_variable = null;
			m_status = TerminalStatus.Disabled;
			m_presence = TerminalPresence.OnlyDefault;
			m_allowed_connection_types = null;
			m_default_value = null;
			TerminalOrder = 0;
		}

		// allowed variable connections
		public virtual System.Type[] AllowedConnectionTypes
		{
			get { return m_allowed_connection_types; }
		}

		// the node that the terminal belongs to
		public virtual FunctionNode ParentNode
		{
			get { return m_parent_node; }
		}

		// access GUID of a variable attached to the terminal (used in XML file)
		public virtual System.Guid VariableAccessGUID
		{
			// Guid.Empty means no outside variable; after loading, such terminals get no attached
			// variable.
			get { return m_variable_access_guid; }
			set { m_variable_access_guid = value; }
		}

		// the terminal's name
		public virtual string Name
		{
			get { return m_name; }
		}

		// index to terminal order in terminal collection
		public int TerminalOrder { get; set; }

		// the status of terminator
		public virtual TerminalStatus Status
		{
			// Status reads and writes share one lock with the variable and default value setters.
			get
			{
				// Locking keeps the read consistent with a concurrent status change.
				lock (m_access_lock)
				{
					return m_status;
				}
			}
			// Setting the same status again does nothing and raises no event.
			set
			{
				// Events are raised while holding the lock, so a handler that waits on another
				// thread touching this terminal can deadlock.
				lock (m_access_lock)
				{
					// just set the terminator's status
					if (m_status != value)
					{
						// the status of the terminator is being changed
						m_status = value;

						// update the variable; output terminal can have only one variable for both
						// input and output, so its variable is not changed from the other side
						if (SafeTypeCastToOutputTerminal(this) == null)
							// change the variable according to the terminator's status
							m_variable = null;

						// call the event handler
						if (OnStatusChanged != null)
							OnStatusChanged(this, m_status);
					}
				}
			}

		}

		// the presence of the terminator
		public virtual TerminalPresence Presence
		{
			// Presence is fixed at construction and has no setter.
			get{ return m_presence; }
		}

		// make a name of the terminator
		public override string ToString()
		{
			// first check if the name of the terminator exists
			return (m_name != null) ? m_name : "undefined terminal";
		}

		// variable that is given directly by a block
		public virtual IVariable Variable { get { return m_variable; } }

		// variable that is attached to the terminal (not a transformation variable)
		public virtual IVariable AttachedVariable
		{
			// The getter does not lock, unlike the setter.
			get
			{
				return m_variable;
			}

			// Assigning always raises OnVariableChanged, even when the value is the same.
			set
			{
				// Subclasses that override Variable, such as negated slave terminals, must rebuild
				// transformation variables after this changes.
				lock (m_access_lock)
				{
					// just set the terminator's variable
					m_variable = value;

					// call the event handler
					if (OnVariableChanged != null)
						OnVariableChanged(this, m_variable);
				}
			}
		}

		/// <summary>
		/// Creates all needed (transmormation) variables.
		/// 
		/// This method is called when the terminal's status is
		/// Evaluation.TerminalStatus.AttachedToInputVariable since
		/// it may be needed to re-created the transmormation variables
		/// after loading them from a file.
		/// </summary>
		public virtual void CreateTransformationVariables()
		{
		}

		// variable with default value
		public virtual IVariable DefaultValue
		{
			// The default value is kept apart from the attached variable; SaveToXML uses reference
			// inequality to tell an imported variable from the default.
			get
			{
				lock (m_access_lock)
				{
					return m_default_value;
				}
			}

			set
			{
				lock (m_access_lock)
				{
					m_default_value = value;
				}
			}
		}

		/// <summary>
		/// Event handler for the input and param terminal's events.
		/// </summary>
		public event VariableChangedDelegate OnVariableChanged;

		/// <summary>
		/// Event handler for the input and param terminal's events.
		/// </summary>
		public event StatusChangedDelegate OnStatusChanged;

		/// <summary>
		/// Serializes a terminal to XML.
		/// </summary>
		/// <param name="trim_start">Trim text on the start.</param>
		public virtual void SaveToXML(System.Xml.XmlWriter text_writer, string trim_start)
		{
			// it is processed in a different way depeding on the terminal type
			bool negated = false;
			// Only slave terminals set these flags; other terminals keep them false.
			bool attached_indirectly = false;
			// An input holds an imported variable when its variable exists and is not the default
			// value object.
			bool imported_variable = false;

			// obtain the proper SLAVE terminal, if it is possible
			SlaveTerminal terminal_slave = Terminal.SafeTypeCastToSlaveTerminal(this);

			// A disabled, non-negated slave input with no imported variable writes no element at
			// all, so loading must treat a missing element as that state.
			if (terminal_slave != null)
			{
				// obtain the negated flag value
				negated = terminal_slave.Negated;

				// obtain the indirect input flag
				attached_indirectly = terminal_slave.AttachedIndirectly;

				// check if the attached variable exists and has been imported
				if (terminal_slave.IsInput == true)
					imported_variable = ((m_variable != null) && (m_variable != m_default_value)) ? true : false;

				// check all terminal's values that are basically serialized.
				if (negated == false && imported_variable == false &&
					terminal_slave.IsInput == true && m_status == TerminalStatus.Disabled)
					// Do not serialize a non-used input terminal. No value needs to be stored in this case.
					return;
			}

			// the terminal will be serialized to XML
			text_writer.WriteStartElement("Terminal");

			// name of the terminal
			text_writer.WriteAttributeString("Name", m_name);

			// status of the terminal
			text_writer.WriteAttributeString("Status", m_status.ToString());

			// the negated flag or a slave terminal
			if (negated == true)
			{
				// serialize the boolean value
				text_writer.WriteAttributeString("Negated", System.Xml.XmlConvert.ToString(negated));
			}

			// the imported variable exists and it is accessible
			if (m_variable != null && m_variable != m_default_value && IsOutput == false)
			{
				// an imported variable is used
				text_writer.WriteAttributeString("AttachedVariable",
					System.Xml.XmlConvert.ToString(m_variable.GUID));

				// an indirect input for slave terminals
				if (attached_indirectly == true)
				{
					// serialize the indirect input flag
					text_writer.WriteAttributeString("AttachedIndirectly",
						System.Xml.XmlConvert.ToString(terminal_slave.AttachedIndirectly));
				}
			}

			// serialize the default value, it means it is not an output variable.
			if (m_default_value != null && IsInput == false)
			{
				// save the default value
				text_writer.WriteStartElement("DefaultValue");
				// Inputs never write DefaultValue; other terminals write it whenever one exists.
				m_default_value.SaveToXML(text_writer, true, trim_start);
				text_writer.WriteEndElement();
			}

			// check if the terminal is an output terminal and serialize the computed value and the output mode
			if (IsOutput == true)
			{
				// save the computed value
				text_writer.WriteStartElement("ComputedValue");
				// Outputs always write ComputedValue, so an output terminal must have a variable
				// here.
				m_variable.SaveToXML(text_writer, true, trim_start);
				text_writer.WriteEndElement();

				// serialize the output mode
				text_writer.WriteStartElement("OutputMode");
				// IsOutput was checked just above, so the cast is not null.
				SafeTypeCastToOutputTerminal(this).OutputMode.SaveToXML(
					text_writer, true, trim_start);
				text_writer.WriteEndElement();
			}

			// end of serialization of the terminal to text file
			text_writer.WriteEndElement();
		}

		// object representing access lock
		private object m_access_lock = new object();

		// parent node
		private FunctionNode m_parent_node;

		// access GUID of a variable attached to the terminal (used in XML file)
		private System.Guid m_variable_access_guid;

		#region Typecast functions

		/// <summary>
		/// Peels all transparent terminals until the first non-transparent terminal is found.
		/// </summary>
		private static Terminal GetBasicTerminal(Terminal terminal)
		{
			// select the appropriate terminator
			while (terminal is TransparentTerminal)
				// check if the object is a input terminal
				terminal = (terminal as TransparentTerminal).InnerTerminal;

			// return the basic terminal
			return terminal;
		}

		/// <summary>
		/// Safe typecast of the passed object to RALROVO.EvaluationEngine.FBD.Terminals.OutputTerminal.
		/// </summary>
		public static OutputTerminal SafeTypeCastToOutputTerminal(Object t)
		{
			// typecast the object and return the result
			return GetBasicTerminal(t as Terminal) as OutputTerminal;
		}

		/// <summary>
		/// Safe typecast of the passed object to RALROVO.EvaluationEngine.FBD.Terminals.InputTerminal.
		/// </summary>
		public static InputTerminal SafeTypeCastToInputTerminal(Object t)
		{
			// typecast the object and return the result
			return GetBasicTerminal(t as Terminal) as InputTerminal;
		}

		/// <summary>
		/// Safe typecast of the passed object to RALROVO.EvaluationEngine.FBD.Terminals.SlaveTerminal.
		/// </summary>
		public static SlaveTerminal SafeTypeCastToSlaveTerminal(Object t)
		{
			// typecast the object and return the result
			return GetBasicTerminal(t as Terminal) as SlaveTerminal;
		}

		/// <summary>
		/// Safe typecast of the passed object to RALROVO.EvaluationEngine.FBD.Terminals.Terminal.
		/// Transparent terminals are ignored and the result is equal to the inner terminal.
		/// </summary>
		public static Terminal SafeTypeCastToBasicTerminal(Object t)
		{
			// typecast the object and return the result
			return GetBasicTerminal(t as Terminal);
		}

		/// <summary>
		/// Safe typecast of the passed object to RALROVO.EvaluationEngine.FBD.Terminals.ParameterTerminal.
		/// </summary>
		public static ParameterTerminal SafeTypeCastToParameterTerminal(Object t)
		{
			// typecast the object and return the result
			return GetBasicTerminal(t as Terminal) as ParameterTerminal;
		}

		/// <summary>
		///  Returns whether this terminal is a slave one (belongs ultimatelly to RALROVO.EvaluationEngine.FBD.Terminals.SlaveTerminal class).
		///  Transparent terminals are also processed. 
		/// </summary>
		public bool IsSlave
		{
			// just typecase to the appropriate terminal
			get { return !(SafeTypeCastToSlaveTerminal(this) == null); }
		}

		/// <summary>
		///  Returns whether this terminal is an input one (belongs ultimatelly to RALROVO.EvaluationEngine.FBD.Terminals.InputTerminal class).
		///  Transparent terminals are also processed. 
		/// </summary>
		public bool IsInput
		{
			// just typecase to the appropriate terminal
			get { return !(SafeTypeCastToInputTerminal(this) == null); }
		}

		/// <summary>
		///  Returns whether this terminal is a parameter one (belongs ultimatelly to RALROVO.EvaluationEngine.FBD.Terminals.ParameterTerminal class).
		///  Transparent terminals are also processed. 
		/// </summary>
		public bool IsParameter
		{
			// just typecase to the appropriate terminal
			get { return !(SafeTypeCastToParameterTerminal(this) == null); }
		}

		/// <summary>
		///  Returns whether this terminal is an output one (belongs ultimatelly to RALROVO.EvaluationEngine.FBD.Terminals.OutputTerminal class).
		///  Transparent terminals are also processed. 
		/// </summary>
		public bool IsOutput
		{
			// just typecase to the appropriate terminal
			get { return !(SafeTypeCastToOutputTerminal(this) == null); }
		}

		/// <summary>
		///  Returns whether this terminal itself is a transparent one (RALROVO.EvaluationEngine.FBD.Terminals.TransparentTerminal class).
		/// </summary>
		public bool IsTransparent
		{
			// typecast the terminal itself
			get { return (this.GetType() == typeof(TransparentTerminal)); }
		}

		#endregion // Typecast functions

		/// <summary>
		/// Read-only property. Connection allowed types.
		/// </summary>
		private readonly Type[] m_allowed_connection_types;

		/// <summary>
		/// Name of the Terminal.
		/// </summary>
		protected string m_name;

		/// <summary>
		/// Associated variable.
		/// </summary>
		private IVariable m_variable;

		/// <summary>
		/// Default value.
		/// </summary>
		protected IVariable m_default_value;

		/// <summary>
		/// Status.
		/// </summary>
		private TerminalStatus m_status;

		/// <summary>
		/// Presence.
		/// </summary>
		private TerminalPresence m_presence;
	}
}
