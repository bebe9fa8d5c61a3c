/*
 * Function node that copies one variable into another. Its single input terminal "src" holds the
 * source and its single output terminal "dst" holds the destination, and Evaluate calls CopyTo on
 * the source with the destination when both are attached. Only the destination is persisted:
 * SaveToXML writes its GUID, and LoadFromXML looks that GUID up in the engine's variable list and
 * reattaches it. The node has no parameters, its Initialize does nothing, and it refuses cloning.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.EvaluationEngine.FBD.Terminals;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
    public class VariableBindingNode : FunctionNode
    {
        TerminalCollection m_inputs;
        TerminalCollection m_outputs;

        public VariableBindingNode(IVariable source_variable, IVariable destination_variable, Guid guid) :
            base(guid)
        {
            m_inputs = new TerminalCollection();
            TerminalParameters input_params;
            
            // The input list also allows DateTimeVariable, which the output list below does not.
            input_params.AllowedConnectionTypes = new System.Type[] {typeof(DoubleVariable), typeof(BoolVariable),
                                                                    typeof(Int64Variable), typeof(StringVariable), typeof(TPGVariable), typeof(DateTimeVariable)};
            input_params.DefaultValue = null;
            input_params.Name = "src";
            input_params.ParentNode = this;
            input_params.Presence = TerminalPresence.OnlyDefault;
            input_params.Status = TerminalStatus.Enabled;
            input_params.Variable = source_variable;
            input_params.TerminalOrder = 0;
            m_inputs.AddTerminal(new InputTerminal(input_params));

            m_outputs = new TerminalCollection();
            TerminalParameters output_params;
            output_params.AllowedConnectionTypes = new System.Type[] {typeof(DoubleVariable), typeof(BoolVariable), typeof(Int64Variable), 
                                                    typeof(StringVariable), typeof(TPGVariable)};
            output_params.DefaultValue = null;
            output_params.Name = "dst";
            output_params.ParentNode = this;
            output_params.Presence = TerminalPresence.OnlyDefault;
            output_params.Status = TerminalStatus.Enabled;
            output_params.Variable = destination_variable;
            output_params.TerminalOrder = 0;
            m_outputs.AddTerminal(new OutputTerminal(output_params));
        }

        public VariableBindingNode(IVariable destination_variable, Guid guid) :
            this(null, destination_variable, guid)
        {
        }

        public VariableBindingNode(Guid guid) :
            this(null, null, guid)
        {
        }    

        public override TerminalCollection Inputs { get { return (m_inputs); } }
        public override TerminalCollection Outputs { get { return (m_outputs); } }
        public override TerminalCollection Parameters { get { return (null); } }

        /// <summary>
        /// The terminal names here must match "src" and "dst" given in the constructor. If either
        /// end is unattached, nothing happens. For a StringVariable or TPGVariable destination, the
        /// copied value lands in its pending slot and shows only after that variable's CommitValue.
        /// </summary>
        public override void Evaluate(Environment environment)
        {
            if (Outputs["dst"].AttachedVariable != null && Inputs["src"].AttachedVariable != null)
            {
                Inputs["src"].AttachedVariable.CopyTo(Outputs["dst"].AttachedVariable);
            }
        }

        public override void Initialize(Environment environment, InitializationReason reason) {}

        /// <summary>
        /// When no destination is attached, this writes an empty ConnectedDestinationVariable
        /// element; the source variable is never saved.
        /// </summary>
        public override void SaveToXML(XmlWriter writer)
        {
            writer.WriteStartElement("ConnectedDestinationVariable");
            if (Outputs["dst"].AttachedVariable != null)
            {
                writer.WriteAttributeString("GUID", XmlConvert.ToString(Outputs["dst"].AttachedVariable.GUID));
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads until IsTerminatingTagOfProperties, looking only at elements that have attributes,
        /// so the empty element written for a missing destination is skipped. A GUID unknown to
        /// engine.Variables leaves the destination unattached, while a malformed GUID string makes
        /// the Guid constructor throw.
        /// </summary>
        public override void LoadFromXML(XmlReader node_reader, Evaluation engine)
        {
            while (Auxiliary.ReadAndMoveToContent(node_reader))
            {
                if (node_reader.NodeType == XmlNodeType.Element && node_reader.HasAttributes)
                {
                    if (node_reader.LocalName == "ConnectedDestinationVariable")
                    {
                        Guid guid = new Guid(Auxiliary.StringFromXMLAttribute(node_reader, "GUID"));
                        VariableItem var_item = engine.Variables.GetVariableItem(guid);
                        if (var_item != null)
                        {
                            Outputs["dst"].AttachedVariable = var_item.EngineVariable;
                        }
                    }
                }

                if (FunctionNode.IsTerminatingTagOfProperties(node_reader))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Throws ArgumentException for every call.
        /// </summary>
        public override FunctionNode VirtualClone(Guid guid)
        {
            throw (new System.ArgumentException("Variable binding doesn't support cloning."));
        }
    }
}
