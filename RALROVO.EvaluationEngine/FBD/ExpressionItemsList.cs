using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using RALROVO.JalmeDor.SCADA.Runtime;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

using RALROVO.EvaluationEngine.FBD.Variables;
using RALROVO.EvaluationEngine.FBD.Terminals;

namespace RALROVO.EvaluationEngine.FBD
{
    /// <summary>
    /// Contains multiple expressions with single description. 
    /// These structure is used especially when an expression can be embedded.
    /// </summary>
    public class ExpressionItemsList : IEnumerable
    {
        private string m_name;
        /// <summary>
        /// Kept in insertion order; evaluation, code generation, initialisation and saving all run
        /// in this order.
        /// </summary>
        private ArrayList m_expressions;
        private string m_text_description;

        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }
        public string TextDescription
        {
            get
            {
                return m_text_description;
            }
            set
            {
                m_text_description = value;
            }
        }

        public ExpressionItemsList(string name, string text)
        {
            m_name = name;
            m_expressions = new ArrayList();
            m_text_description = text;
        }
        public ExpressionItemsList(string name)
            : this(name, "")
        {
        }

        private ExpressionItem FindExpressionItem(string name, out int index)
        {
            // On a miss the index equals the count, so callers must check the item, not the index.
            index = 0;
            foreach (ExpressionItem v in m_expressions)
            {
                if (v.Name == name)
                    return v;

                index++;
            }
            return null;
        }
        /// <summary>
        /// With registered true the name must be new; with false it must exist, and the item and
        /// index are then valid.
        /// </summary>
        private void CheckExpression(string name, bool registered, out ExpressionItem item, out int index)
        {
            item = FindExpressionItem(name, out index);

            if (registered)
            {
                if (item != null)
                    throw new ArgumentException(string.Format("Expression {0} is already registered.", name));
            }
            else
            {
                if (item == null)
                    throw new ArgumentException(string.Format("Expression {0} doesn't exist.", name));
            }
        }

        /// <summary>
        /// Inserts expressions into the list.
        /// </summary>
        /// <param name="name">Insertion name.</param>
        /// <param name="index">Index which indicates position where the expression is reside.</param>
        /// <param name="expression">Expression.</param>
        public void InsertExpression(string name, int index, FunctionNode expression)
        {
            ExpressionItem item;
            int index2;

            // Only the uniqueness of the name is checked; the index goes straight to
            // ArrayList.Insert, which throws when it is out of range.
            CheckExpression(name, true, out item, out index2);

            m_expressions.Insert(index, new ExpressionItem(name, expression));
        }
        /// <summary>
        /// Appends the expressions to the list.
        /// </summary>
        /// <param name="name">Insertion name.</param>
        /// <param name="expression">Expression.</param>
        public void AddExpression(string name, FunctionNode expression)
        {
            ExpressionItem item;
            int index;

            CheckExpression(name, true, out item, out index);

            m_expressions.Add(new ExpressionItem(name, expression));
        }
        /// <summary>
        /// Removes all expressions.
        /// </summary>
        public void ClearAllExpressions()
        {
            m_expressions.Clear();
        }       

        /// <summary>
        /// Gets an expression.
        /// </summary>
        /// <param name="name">Name of the expression.</param>
        public FunctionNode this[string name]
        {
            get
            {
                ExpressionItem item;
                int index;

                CheckExpression(name, false, out item, out index);

                return item.Expression;
            }
        }
        /// <summary>
        /// Gets an expression.
        /// </summary>
        /// <param name="index">Index which indicates position where the expression is reside.</param>
        public FunctionNode this[int index]
        {
            get
            {
                return ((ExpressionItem)m_expressions[index]).Expression;
            }
        }

        /// <summary>
        /// Removes an expressions.
        /// </summary>
        /// <param name="name">Name of the expression.</param>
        public void DeleteExpression(string name)
        {
            ExpressionItem item;
            int index;

            CheckExpression(name, false, out item, out index);

            m_expressions.RemoveAt(index);
        }
        /// <summary>
        /// Removes an expressions.
        /// </summary>
        /// <param name="index">Index which indicates position where the expression is reside.</param>
        public void DeleteExpression(int index)
        {
            // Out-of-range indexes throw from ArrayList.
            m_expressions.RemoveAt(index);
        }

        /// <summary>
        /// Evaluate the list.
        /// </summary>
        /// <param name="evaluation">Evaluation context.</param>
        public void EvaluateList(Evaluation evaluation)
        {
            foreach (ExpressionItem item in m_expressions)
            {
                evaluation.EvaluateSingleExpression(item.Expression);
            }
        }

        /// <summary>
        /// Generates code for the whole list.
        /// </summary>
        /// <param name="evaluation">Evaluation context.</param>
        /// <param name="code_generator">Code generator.</param>
        /// <param name="code_type">Code type.</param>
        public void GenerateCode(Evaluation evaluation, RALROVO.EvaluationEngine.FBD.Platforms.ICodeGenerator code_generator, 
            RALROVO.EvaluationEngine.FBD.Platforms.CodeGeneration code_type)
        {
            foreach (ExpressionItem item in m_expressions)
            {
                // Each expression is bracketed by start and end calls so the generator can mark
                // its boundaries.
                code_generator.ExpressionStarted(item);
                evaluation.GenerateCodeForSingleExpression(item.Expression, code_generator, code_type);
                code_generator.ExpressionEnded(item);
            }
        }

        /// <summary>
        /// Initializes the whole list.
        /// </summary>
        /// <param name="evaluation">Evaluation conttext.</param>
        /// <param name="reason">Reason of initialization.</param>
        public void InitializeList(Evaluation evaluation, InitializationReason reason)
        {
            foreach (ExpressionItem item in m_expressions)
            {
                Evaluation.InitializeSingleExpression(evaluation, item.Expression, reason);
            }
        }

        /// <summary>
        /// Saves the list to XML document.
        /// </summary>
        /// <param name="text_writer">Writer object.</param>
        /// <param name="node_creation_params">Node creation parameters.</param>
        public void SaveToXML(XmlWriter text_writer, NodeCreationParameters node_creation_params)
        {
            //write the main node name
            text_writer.WriteStartElement("Expressions");

            //save list's name
            text_writer.WriteAttributeString("Name", m_name);
            text_writer.WriteAttributeString("TextDescription", m_text_description);

            foreach (ExpressionItem item in m_expressions)
            {
                // Entries with a null expression are skipped, so they are lost on a save and load
                // round trip.
                if (item.Expression != null)
                {
                    item.SaveToXML(text_writer, node_creation_params);
                }
            }

            text_writer.WriteEndElement();
        }

        /// <summary>
        /// Loads the list from XML node
        /// </summary>
        /// <param name="loaded_nodes">
        /// Collection of loaded nodes. 
        /// It contains all of the loaded nodes within the embedment.
        /// </param>
        public void LoadFromXML(Hashtable loaded_nodes, NodeCreationParameters node_creation_params, XmlReader expression_list_node_reader, ImportMappings import_mappings)
        {
            // Existing entries are dropped even if reading fails partway through.
            m_expressions.Clear();

            if (expression_list_node_reader.GetAttribute("Name") != null)
                m_name = Auxiliary.StringFromXMLAttribute(expression_list_node_reader, "Name");
            else
                m_name = new Guid().ToString();

            m_text_description = Auxiliary.StringFromXMLAttribute(expression_list_node_reader, "TextDescription");

            while (Auxiliary.ReadAndMoveToContent(expression_list_node_reader))
            {
                // Empty Expression elements are skipped.
                if (expression_list_node_reader.NodeType == XmlNodeType.Element &&
                    expression_list_node_reader.IsEmptyElement == false && expression_list_node_reader.LocalName == "Expression")
                {
                    //Create the FunctionNode wrapper
                    string label_name = Auxiliary.StringFromXMLAttribute(expression_list_node_reader, "Name");
                    FunctionNode node = ExpressionItem.LoadFromXML(loaded_nodes, node_creation_params, this, expression_list_node_reader, import_mappings);

                    // Duplicate names in the XML throw from AddExpression, which stops the load.
                    if (node != null)
                        this.AddExpression(label_name, node);
                }

                // Stops at the list's own closing tag so later siblings in the reader are left
                // unread.
                if (expression_list_node_reader.LocalName == "Expressions" && expression_list_node_reader.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }

        /// <summary>
        /// Gets the enumerator to iterate through the list.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return m_expressions.GetEnumerator();
        }
    }
}
