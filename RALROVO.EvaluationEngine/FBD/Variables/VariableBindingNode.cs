using System;
using System.Xml;

using RALROVO.EvaluationEngine.FBD.Terminals;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
	/// <summary>
	/// This node only file the connected variables between to FBDs, and they have to be of the same Type, hard-cast.
	/// </summary>
	public class VariableBindingNode : FunctionNode
	{
		/// <summary>
		/// Collection of input terminals.
		/// </summary>
		private TerminalCollection m_inputs;

		/// <summary>
		/// Collection of output terminals.
		/// </summary>
		private TerminalCollection m_outputs;

        /// <summary>
        /// Constructor. Binds destination variable with a specified guid and a default source variable.
        /// </summary>
        /// <param name="destination_variable">Destination variable.</param>
        /// <param name="guid">GUID for a node instance.</param>
        public VariableBindingNode(IVariable destination_variable,
                                   Guid guid)
            : this(null, destination_variable, guid)
        {
        }

        /// <summary>
        /// Constructor. Sets a specified guid and default source and destination variables.
        /// </summary>
        /// <param name="guid">GUID for a node instance.</param>
        public VariableBindingNode(Guid guid)
            : this(null, null, guid)
        {
        }

		/// <summary>
		/// Read-only property that returns collection of input terminals.
		/// To simply the access to the terminals, terminals are enveloped
		/// into terminal collection class.
		/// </summary>
		public override TerminalCollection Inputs 
		{
			get {return m_inputs;}
		}
		
		/// <summary>
		/// Read-only property that returns collection of output terminals.
		/// To simply the access to the terminals, terminals are enveloped
		/// into terminal collection class.
		/// </summary>
		public override TerminalCollection Outputs 
		{
			get {return m_outputs;}
		}

		/// <summary>
		/// Read-only property that returns collection of parameter terminals.
		/// To simply the access to the terminals, terminals are enveloped
		/// into terminal collection class.
		/// </summary>
		public override TerminalCollection Parameters 
		{
			get {return null;}
		}

		/// <summary>
		/// Evaluation method.
		/// </summary>
		/// <param name="environment">Evaluation environment.</param>
		public override void Evaluate(Environment environment) 
		{
			// The copy happens only when both ends are attached. Otherwise the evaluation does
			// nothing. A variable type without a matching CopyTo may copy nothing.
			if( Outputs["dst"].AttachedVariable != null
				&& Inputs["src"].AttachedVariable != null)
			{
				Inputs["src"].AttachedVariable.CopyTo(Outputs["dst"].AttachedVariable);
			}
		}

		/// <summary>
		/// Initialization method.
		/// </summary>
		/// <param name="environment">Evaluation environment.</param>
		/// <param name="reason">Reason why node is being initialized.</param>
		public override void Initialize(Environment environment, InitializationReason reason) {}

		/// <summary>
		/// Save node properties to XML.
		/// </summary>
		/// <param name="writer">XML writer to write on.</param>
		public override void SaveToXML(XmlWriter writer) 
		{			
			// Only the destination GUID is saved, and no GUID attribute is written when it is
			// unattached. On load the destination is the only thing restored.
			writer.WriteStartElement("ConnectedDestinationVariable");

			if(Outputs["dst"].AttachedVariable!=null)
			{
				writer.WriteAttributeString("GUID", XmlConvert.ToString(Outputs["dst"].AttachedVariable.GUID));
			}

			writer.WriteEndElement();//ConnectedDestinationVariable
		}

		/// <summary>
		/// Load node properties from XML.
		/// </summary>
        /// <param name="node_reader">XML reader to read from.</param>
        /// <param name="engine">Evaluation engine.</param>
		public override void LoadFromXML(XmlReader node_reader, Evaluation engine) 
		{			
			// The loop reads until the closing Properties tag or the end of input.
			while(Auxiliary.ReadAndMoveToContent(node_reader))
			{
				if(node_reader.NodeType == XmlNodeType.Element &&
				   node_reader.HasAttributes && 
				   node_reader.LocalName == "ConnectedDestinationVariable")
				{
					// A GUID missing from the engine leaves the destination unattached. A
					// malformed GUID string makes the Guid constructor throw.
					VariableItem vi = 
						engine.Variables.GetVariableItem(new System.Guid(Auxiliary.StringFromXMLAttribute(node_reader, "GUID")));

					if(vi!=null)
					{
						Outputs["dst"].AttachedVariable = vi.EngineVariable;
					}				
				}

				if(IsTerminatingTagOfProperties(node_reader)) 
				{
					break;
				}
			}
		}

		/// <summary>
		/// Clone not supported.
		/// </summary>
		/// <param name="guid">Guid for new node.</param>
		/// <exception cref="ArgumentException">Clone is not support for variable binding node.</exception>
		public override FunctionNode VirtualClone(Guid guid)
		{
			// Cloning always throws, so callers that replace nodes through VirtualClone must
			// exclude this node.
			throw new ArgumentException("Variable binding doesn't support cloning.");
		}

		/// <summary>
		/// Constructor. Creates the source input terminal and the destination output terminal.
		/// </summary>
		/// <param name="source_variable">Source variable.</param>
		/// <param name="destination_variable">Destination variable.</param>
		/// <param name="guid">GUID for a node instance.</param>
		public VariableBindingNode(IVariable source_variable, IVariable destination_variable, Guid guid) 
			: base(guid)
		{
			{
				m_inputs = new TerminalCollection();

				TerminalParameters terminal_params;

				// The source accepts DateTimeVariable, but the destination does not.
				terminal_params.AllowedConnectionTypes = new Type [] {
					typeof(DoubleVariable), 
					typeof(BoolVariable), 
					typeof(Int64Variable),
					typeof(StringVariable), 
					typeof(TPGVariable), 
					typeof(DateTimeVariable)};
				
				terminal_params.DefaultValue = null;
				terminal_params.Name = "src";
				terminal_params.ParentNode = this;
				terminal_params.Presence = TerminalPresence.OnlyDefault;
				terminal_params.Status = TerminalStatus.Enabled;
				terminal_params.Variable = source_variable;
				// Both terminals use order 0, but AddTerminal overwrites it with the position in
				// its own collection, and each collection holds one terminal.
				terminal_params.TerminalOrder = 0;

				m_inputs.AddTerminal(new InputTerminal(terminal_params));			
			}

			{
				m_outputs = new TerminalCollection();

				TerminalParameters terminal_params;

				terminal_params.AllowedConnectionTypes = new Type [] {
					typeof(DoubleVariable), 
					typeof(BoolVariable), 
					typeof(Int64Variable),
					typeof(StringVariable), 
					typeof(TPGVariable)};

				terminal_params.DefaultValue = null;
				terminal_params.Name = "dst";
				terminal_params.ParentNode = this;
				terminal_params.Presence = TerminalPresence.OnlyDefault;
				terminal_params.Status = TerminalStatus.Enabled;
				terminal_params.Variable = destination_variable;
				terminal_params.TerminalOrder = 0;

				m_outputs.AddTerminal(new OutputTerminal(terminal_params));					
			}
			
			// in order to speed up the execution of a fbd, no parameters are created for this node.
		}
	}
}
