using System;
using System.Collections;
using System.Xml;

using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.EvaluationEngine.FBD.Platforms;


namespace RALROVO.EvaluationEngine.FBD
{
    /// <summary>
    /// Contains a collection of the ExpressionGroup class objects.
    /// </summary>
    public class ExpressionsGroups : System.Collections.IEnumerable  
    {
        /// <summary>
        /// Collection of all groups.
        /// </summary>
        private System.Collections.ArrayList m_groups;

        /// <summary>
        /// Temporary collection is filled with node - node guid pairs. 
        /// It is used during the loading of the serialized data.
        /// </summary>
        private static System.Collections.Hashtable m_load_saved_nodes = new System.Collections.Hashtable();


        /// <summary>
        /// The registry is static, so it is shared by every instance and must be cleared before
        /// each save.
        /// </summary>
        public static void ClearSavedNodesTags()
        {
            m_load_saved_nodes.Clear();
        }

        /// <summary>
        /// Hashtable.Add throws for a GUID that is already registered, so check SavedNodeRegistered
        /// first.
        /// </summary>
        public static void RegisterSavedNode(Guid guid, object tag)
        {
            m_load_saved_nodes.Add(guid, tag);
        }

        /// <summary>
        /// Lets a saver write each node once even when several lists refer to it.
        /// </summary>
        public static bool SavedNodeRegistered(Guid guid)
        {
            return m_load_saved_nodes.Contains(guid);
        }

        /// <summary>
        /// Indexer based on the index of the expression group object.
        /// </summary>
        public ExpressionGroup this[int index]
        {
            // Throws for an index outside 0 to Count - 1.
            get
            {
                // return the requested ExpressionGroup object
                return m_groups[index] as ExpressionGroup;
            }
        }

        /// <summary>
        /// Indexer based on the expression group name.
        /// </summary>
        public ExpressionGroup this[ string p_name]
        {
            // Returns the first group with the name; names are not forced to be unique, and null
            // means no match.
            get
            {
                // search the group with for the requested name
                foreach (ExpressionGroup group in m_groups)
                    if (group.Name == p_name)
                        return group;

                // no matching name, exit
                return null;
            }
        }

        /// <summary>
        /// Returns the total number of groups.
        /// </summary>
        public int Count
        {
            // Counts groups, not expression lists.
            get
            {
                // return the total number of groups
                return m_groups.Count;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ExpressionsGroups()
        {
            // allocate resources
            m_groups = new ArrayList();
        }

        /// <summary>
        /// Adds a new group to the collection.
        /// </summary>
        public void AddGroup(ExpressionGroup group)
        { 
            // add a new group to the colleciton
            m_groups.Add(group);
        }

        /// <summary>
        /// Initializes all groups before the first evaluation.
        /// </summary>
        /// <param name="evaluation">Reference to the evaluation engine.</param>
        public void InitializeGroups(Evaluation evaluation, InitializationReason reason)
        {
            // stabilize variables
            foreach (ExpressionGroup group in m_groups)
                group.InitializeGroup(evaluation, reason);
        }

        /// <summary>
        /// Evaluates all groups.
        /// </summary>
        /// <param name="evaluation">Reference to the evaluation engine.</param>
        public void EvaluateGroups(Evaluation evaluation)
        {
            // evaluate all expression lists in the group
            foreach (ExpressionGroup group in m_groups)
                group.EvaluateGroup(evaluation);
        }

        /// <summary>
        /// Generates IEC1131-3 structured text source code based on all expression groups.
        /// </summary>
        /// <param name="evaluation">Reference to the evaluation engine.</param>
        /// <param name="code_generator">Code generator object that generates the target code.</param>
        /// <param name="code_type">Code type that should be generated.</param>
        public void GenerateCode(Evaluation evaluation, ICodeGenerator code_generator, CodeGeneration code_type)
        {
            // evaluate all expression lists in the group
            foreach (ExpressionGroup group in m_groups)
            {
                // notify the code generator that a new group is coming
                code_generator.GroupStarted(group);

                // generate all expression lists in the group
                group.GenerateCode(evaluation, code_generator, code_type);

                // notify the code generator tha the group ended
                code_generator.GroupEnded(group);
            }
        }

        /// <summary>
        /// Clears all expressions.
        /// </summary>
        public void ClearAllExpressions()
        {
            // The groups themselves stay; only their expressions are cleared.
            foreach (ExpressionGroup group in m_groups)
                group.ClearAllExpressions();
        }

        /// <summary>
        /// Saves all expression groups to XML.
        /// </summary>
        public void SaveToXML(XmlWriter text_writer, NodeCreationParameters node_creation_params)
        {
            // clear the load saved state proceduce
            ClearSavedNodesTags();
            
            // start the Groups node
            text_writer.WriteStartElement("Groups");

            // save all groups
            foreach (ExpressionGroup group in m_groups)
                group.SaveToXML(text_writer, node_creation_params);

            // end the Groups node
            text_writer.WriteEndElement();
        }

        /// <summary>
        /// Connect all connectable inputs and parameters (after loading the definitions from the file).
        /// </summary>
        /// <param name="variables_storage">Collection of all variables in the formula.</param>
        /// <param name="loaded_nodes">The collection containing all loaded nodes and guids.</param>
        private void ConnectInputsAndParameters(Variables.VariablesStorage variables_storage, System.Collections.Hashtable loaded_nodes)
        {
            // Any failure while reconnecting is swallowed, so a broken load leaves the remaining
            // terminals unconnected with no error raised.
            try
            {
                // Runs only after every group is read, because a variable GUID may refer to nodes
                // loaded later in the file.
                foreach (DictionaryEntry node_pair in loaded_nodes)
                {
                    // get the node
                    FunctionNode node = node_pair.Value as FunctionNode;

                    // check if the node is valid
                    if (node != null)
                    {
                        // process the both kinds of terminals
                        for (int i = 0; i < 2; i++)
                        {
                            // process the both kinds of terminals
                            RALROVO.EvaluationEngine.FBD.Terminals.TerminalCollection terminals = (i == 0) ? node.Inputs : node.Parameters;

                            // check if the node is valid
                            if (terminals != null)
                            {
                                // Index 0 handles inputs and 1 parameters; outputs keep their own
                                // variables and are skipped.
                                foreach (DictionaryEntry terminal_pair in terminals)
                                {
                                    // get the terminal
                                    Terminals.Terminal terminal = Terminals.Terminal.SafeTypeCastToBasicTerminal(terminal_pair.Value as Terminals.Terminal);

                                    // check the terminal
                                    if (terminal != null)
                                    {
                                        // check if the terminal has got a connected variable from an outside source
                                        if (terminal.VariableAccessGUID != Guid.Empty)
                                        {
                                            // A missing variable in storage throws; the connection
                                            // is then dropped instead of stopping the load.
                                            try
                                            {
                                                // try to attach the variable to the terminal.
                                                // it throws an exception when the attached variable doesn't exist
                                                terminal.AttachedVariable = variables_storage[terminal.VariableAccessGUID].EngineVariable;
                                            }
                                            catch (Exception)
                                            {
                                                // loosen the connection
                                                terminal.AttachedVariable = null;
                                            }
                                        }
                                        else
                                        {
                                            // Terminals with no saved GUID are cleared so they do
                                            // not keep a variable from before the load.
                                            terminal.AttachedVariable = null;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // do nothing
            }
        }

        /// <summary>
        /// Loads all expression groups from XML.
        /// </summary>
        /// <param name="expressions_reader">Source XML reader.</param>
        /// <param name="import_mappings">Declaration of imported variables - variables access information.</param>
        public void LoadFromXML(NodeCreationParameters node_creation_parameters, XmlReader expressions_reader, ImportMappings import_mappings)
        {
            // create the collection for loaded nodes and guids
            Hashtable loaded_nodes = new Hashtable();

            // remove all existing groups if present
            m_groups.Clear();

            // iterate through XML nodes
            while (Auxiliary.ReadAndMoveToContent(expressions_reader) == true)
            {
                // if it is a start element, it must be an element "Group" - a group of expressions
                if ((expressions_reader.NodeType == XmlNodeType.Element) && !expressions_reader.IsEmptyElement && expressions_reader.LocalName == "Group")
                {
                    // read the group name
                    String group_name = Auxiliary.StringFromXMLAttribute(expressions_reader, "Name");

                    // add the group to the collection of groups
                    ExpressionGroup new_group;
                    // Empty Group elements are skipped above, so a group with no content is never
                    // added.
                    AddGroup(new_group = new ExpressionGroup(group_name));

                    // load the expression group from XML
                    new_group.LoadFromXML(loaded_nodes, node_creation_parameters, expressions_reader, import_mappings);
                }

                // the end of the main node "Groups" - it means that all expressions are read
                if (expressions_reader.LocalName == "Groups" && expressions_reader.NodeType == XmlNodeType.EndElement)
                    break;  // exit the infinity loop
            }

            // connect (rebuild) all connectable inputs and parameters 
            ConnectInputsAndParameters(node_creation_parameters.Engine.Variables, loaded_nodes);
        }

        /// <summary>
        /// Returns the enumerator to enumerate collection of groups.
        /// </summary>
        /// <returns>Enumerator.</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // return the enumerator
            return m_groups.GetEnumerator();
        }

    }
}

namespace RALROVO.EvaluationEngine.FBD
{
    /// <summary>
    /// Contains a collection of the ExpressionItemsList class objects.
    /// The main purpose is to avoid problems in processing of variables since
    /// all variables in one group can be processed separately. It can improve
    /// reliability of connections between nodes.
    /// </summary>
    public class ExpressionGroup : System.Collections.IEnumerable  
    {
        /// <summary>
        /// Collection of all expression lists.
        /// </summary>
        private System.Collections.ArrayList m_expressions_lists;

        /// <summary>
        /// Name of the group.
        /// </summary>
        private string m_name; 

        /// <summary>
        /// Indexer based on the index of the expression list object.
        /// </summary>
        public ExpressionItemsList this[int index]
        {
            // Throws for an index outside 0 to Count - 1.
            get
            {
                // return the requested list
                return m_expressions_lists[index] as ExpressionItemsList;
            }
        }

        /// <summary>
        /// Indexer based on the expression items list name.
        /// </summary>
        public ExpressionItemsList this[string p_name]
        {
            // Returns the first list with the name; null means no match.
            get
            {
                // search the items list with for the requested name
                foreach (ExpressionItemsList item_list in m_expressions_lists)
                    if (item_list.Name == p_name)
                        return item_list;

                // no matching name, exit
                return null;
            }
        }

        /// <summary>
        /// Returns the total number of expression lists.
        /// </summary>
        public int Count
        {
            // Counts the lists in this group only.
            get { return m_expressions_lists.Count; }
        }

        /// <summary>
        /// Read-only the expression group name property.
        /// </summary>
        public string Name
        {
            // The name is fixed by the constructor and is the key used by the name indexer of
            // ExpressionsGroups.
            get { return m_name; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name of the group.</param>
        public ExpressionGroup(string name)
        {
            // allocate resources
            m_expressions_lists = new ArrayList();
            // A null name is stored as given; a name lookup then matches only null.
            m_name = name; 
        }

        /// <summary>
        /// Adds a new expression list to the collection.
        /// </summary>
        /// <param name="expression_list">Expression list to be added.</param>
        public void AddExpressionsList(ExpressionItemsList expression_list)
        {
            // add a new expression list to the collection
            m_expressions_lists.Add(expression_list);
        }

        /// <summary>
        /// Evaluates one group as a list of expressions.
        /// </summary>
        /// <param name="evaluation">Reference to the evaluation engine.</param>
        public void EvaluateGroup(Evaluation evaluation)
        {
            // evaluate all expression lists in the group
            foreach (ExpressionItemsList expression_list in m_expressions_lists)
                expression_list.EvaluateList(evaluation);
        }

            /// <summary>
        /// Generates target code for all expression ltists in the group.
        /// </summary>
        /// <param name="evaluation">Reference to the evaluation engine.</param>
        /// <param name="code_generator">Reference to the code generator.</param>
        public void GenerateCode(Evaluation evaluation, ICodeGenerator code_generator, CodeGeneration code_type)
        {
            // Lists are generated in collection order, the same order used for evaluation, so
            // SetExpressionListOrder changes both.
            foreach (ExpressionItemsList expression_list in m_expressions_lists)
            {
                // notify the code generator that the expression list will start
                code_generator.ExpressionListStarted(expression_list);

                // let the expression list generate the target code
                expression_list.GenerateCode(evaluation, code_generator, code_type);

                // notify the code generator that the expression list ended
                code_generator.ExpressionListEnded(expression_list);
            }
        }


        /// <summary>
        /// Resets all expression lists before the first evaluation.
        /// </summary>
        /// <param name="evaluation">Reference to the evaluation engine.</param>
        public void InitializeGroup(Evaluation evaluation, InitializationReason reason)
        {
            // stabilize variables
            foreach (ExpressionItemsList expression_list in m_expressions_lists)
                expression_list.InitializeList(evaluation, reason);
        }

        /// <summary>
        /// Clears all expression lists (removes all functions).
        /// </summary>
        public void ClearAllExpressions()
        {
            // The lists themselves stay; only their functions are removed.
            foreach (ExpressionItemsList expression_list in m_expressions_lists)
                expression_list.ClearAllExpressions();
        }

        /// <summary>
        /// Removes a list from the collection.
        /// </summary>
        public void RemoveExpressionList(int index)
        {
            // remove an item from the ArrayList
            m_expressions_lists.RemoveAt(index);
        }

        /// <summary>
        /// Removes a list from the collection.
        /// </summary>
        public void RemoveExpressionList(ExpressionItemsList list)
        {
            // remove an item from the ArrayList
            m_expressions_lists.Remove(list);
        }

        /// <summary>
        /// Changes the order of the expression list.
        /// </summary>
        public void SetExpressionListOrder(ExpressionItemsList list, int order)
        {
            // An empty collection or null list is ignored; a list not in the collection is
            // inserted as new.
            if (list != null && m_expressions_lists.Count > 0)
            {
                // set the limits of the order
                if (order < 0) order = 0;
                // The clamp is taken before removal, so order Count - 1 places the list last; for
                // example with 3 lists, an order of 7 becomes 2.
                if (order >= m_expressions_lists.Count) order = m_expressions_lists.Count - 1;

                // reposition all the lists in the collection
                m_expressions_lists.Remove(list);
                // Removing first shifts later items down, so the index given is the final
                // position.
                m_expressions_lists.Insert(order, list);
            }
        }

        /// <summary>
        /// Saves the expressions collection to XML.
        /// </summary>
        public void SaveToXML(XmlWriter text_writer, NodeCreationParameters node_creation_params)
        {
            // begin writing the group
            text_writer.WriteStartElement("Group");

            // save the group's name
            text_writer.WriteAttributeString("Name", m_name); 
        
            // save the expression lists
            foreach (ExpressionItemsList expression_list in m_expressions_lists)
                expression_list.SaveToXML(text_writer, node_creation_params);

            // end the Group element
            text_writer.WriteEndElement();
        }

        /// <summary>
        /// Loads the expressions collection from XML.
        /// </summary>
        /// <param name="group_node_reader">Source XML reader.</param>
        /// <param name="import_mappings">Declaration of imported variables - variables access information.</param>
        public void LoadFromXML(System.Collections.Hashtable loaded_nodes, NodeCreationParameters node_creation_params, XmlReader group_node_reader, ImportMappings import_mappings)
        {
            // remove all existing expressions if present
            m_expressions_lists.Clear();

            // iterate through XML nodes
            while (Auxiliary.ReadAndMoveToContent(group_node_reader) == true)
            {
                // if it is a start element of the expression, it must be an element "Expressions" - a list of expressions
                if ((group_node_reader.NodeType == XmlNodeType.Element) && !group_node_reader.IsEmptyElement && group_node_reader.LocalName == "Expressions")
                {
                    // create a list of expressions
                    ExpressionItemsList expression_list = new ExpressionItemsList("");

                    // add the new list to the collection of lists
                    AddExpressionsList(expression_list);

                    // load the expression list from XML
                    expression_list.LoadFromXML(loaded_nodes, node_creation_params, group_node_reader, import_mappings);
                }

                // the end of the main node "Group" - it means that all expressions are read
                if (group_node_reader.LocalName == "Group" && group_node_reader.NodeType == XmlNodeType.EndElement)
                    break;  // exit the infinity loop
            }
        }

        /// <summary>
        /// Returns the enumerator to enumerate collection of expression lists.
        /// </summary>
        /// <returns>Enumerator.</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // return the enumerator
            return m_expressions_lists.GetEnumerator();
        }
    }
}
