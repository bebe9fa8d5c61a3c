using System;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;
using RALROVO.EvaluationEngine.FBD.Terminals;


namespace RALROVO.EvaluationEngine.FBD.Variables
{
    /// <summary>
    /// Class provides variable informations needed for monitoring.
    /// </summary>
    public class VariableItem
    {
        #region Private members

        private IVariable m_engine_variable;
        private CommunicationVariable m_communication_variable;
        private FunctionNode m_parent_node;
        private Guid m_access_guid;
        private DateTime m_writing_state_waiting_expiration;
        private WritingState m_writing_state;
        private VariableOrigin m_variable_origin;
        private string m_variable_name_prefix;
        private bool m_opc_visible;
        private object m_writing_state_lock = new object();

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for software (standard) variable.
        /// </summary>
        public VariableItem(IVariable engine_variable) :
            this(engine_variable, null, null, VariableOrigin.SW)
        {
            // Set after the chained constructor, which always resets the prefix to an empty
            // string.
            m_variable_name_prefix = "SW";
        }

        public VariableItem(IVariable engine_variable, string name_prefix, VariableOrigin origin) :
            this(engine_variable, null, null, origin)
        {
            m_variable_name_prefix = name_prefix;
        }

        /// <summary>
        /// Constructor for hardware variable.
        /// </summary>
        public VariableItem(IVariable engine_variable, CommunicationVariable communication_variable) :
            this(engine_variable, communication_variable, null, VariableOrigin.HW)
        {
            // Checked only after the common constructor has run; without it a null here would
            // silently produce an HW item with no access source.
            if (communication_variable == null)
                throw new ArgumentException("The communication_variable cannot be null", "communication_variable");
            m_variable_name_prefix = "HW";
            // Must follow the common constructor, which always clears CopyCommError; only hardware
            // items end up with it set.
            engine_variable.CopyCommError = true;
        }

        /// <summary>
        /// Constructor for node variables.
        /// </summary>
        public VariableItem(IVariable engine_variable, FunctionNode parent_node, VariableOrigin variable_origin) :
            this(engine_variable, null, parent_node, variable_origin)
        {
            if (parent_node == null)
                throw new ArgumentException("The parent_node cannot be null", "parent_node");
            // HW and SW are reserved for the other constructors, so a node variable always carries
            // a terminal-related origin.
            if (variable_origin == VariableOrigin.HW ||
                variable_origin == VariableOrigin.SW)
                throw new ArgumentException("The variable_origin cannot be HW or SW", "variable_origin");
            // Links the engine variable back to its node, which ExtractOutputTerminal later relies
            // on to find the terminal.
            engine_variable.ParentNode = parent_node;
            m_variable_name_prefix = parent_node.VariableNamePrefix;
        }

        /// <summary>
        /// Common constructor initializing all members.
        /// </summary>
        private VariableItem(IVariable engine_variable, CommunicationVariable communication_variable, FunctionNode parent_node, VariableOrigin variable_origin)
        {
            if (engine_variable == null)
                throw new ArgumentException("The engine_variable cannot be null", "engine_variable");
            // Every item starts with CopyCommError cleared; the hardware constructor turns it back
            // on afterwards.
            engine_variable.CopyCommError = false;
            m_access_guid = Guid.Empty;
            m_engine_variable = engine_variable;
            m_communication_variable = communication_variable;
            m_parent_node = parent_node;
            m_variable_origin = variable_origin;
            m_writing_state_waiting_expiration = DateTime.MinValue;
            m_writing_state = WritingState.None;
            m_opc_visible = false;
            m_variable_name_prefix = "";
        }

        #endregion

        #region Construction functions

        /// <summary>
        /// Extracts the output terminal of the node the variable belongs to. Only output related origins are handled,
        /// for other origins (inputs and parameters) NULL is returned. So some error checking needed.
        /// </summary>
        /// <param name="variable">Variable to check.</param>
        /// <param name="origin">Origin of the variable.</param>
        /// <returns>Found terminal if successful, NULL otherwise.</returns>
        public static OutputTerminal ExtractOutputTerminal(IVariable variable, VariableOrigin origin)
        {
            if (variable == null)
                return null;

            FunctionNode node = variable.ParentNode;
            if (node != null)
            {
                try
                {
                    // Strips the node name and the separating dot, so "Node1.Out.Manual" with node
                    // "Node1" becomes "Out.Manual".
                    string variable_name = variable.Name.Substring(node.NodeName.Length).TrimStart('.');
                    switch (origin)
                    {
                        case VariableOrigin.OutputManualValue:
                            {
                                // Drops a fixed 8-character suffix from the name before the output
                                // lookup; a shorter name throws and ends in the catch, which
                                // returns null.
                                variable_name = variable_name.Substring(0, variable_name.Length - 8);
                                return Terminal.SafeTypeCastToOutputTerminal(node.Outputs[variable_name]);
                            }
                        case VariableOrigin.OutputMode:
                            {
                                // Same as the manual-value case but with a 9-character suffix.
                                variable_name = variable_name.Substring(0, variable_name.Length - 9);
                                return Terminal.SafeTypeCastToOutputTerminal(node.Outputs[variable_name]);
                            }
                        case VariableOrigin.OutputAutomaticValue:
                            {
                                // The automatic value carries no suffix, so the remaining name is
                                // the terminal key itself.
                                return Terminal.SafeTypeCastToOutputTerminal(node.Outputs[variable_name]);
                            }
                    }
                }
                catch
                {
                }
            }
            // Reached for input and parameter origins, for a variable without a parent node, and
            // for any failed lookup.
            return null;
        }

        #endregion

        #region Public members


        /// <summary>
        /// Gets type of variable access
        /// </summary>
        public ValueAccess Access
        {
            get
            {
               // Only hardware items are restricted by their communication access; all other items
               // are read-write.
               if (m_communication_variable != null)
                   return m_communication_variable.Access;
               return ValueAccess.ReadWrite;
            }
        }

        /// <summary>
        /// Gets variable object from the soft-plc engine. Cannot be NULL.
        /// </summary>
        public IVariable EngineVariable
        {
            get { return m_engine_variable; }
        }

        /// <summary>
        /// Gets communication variable containing initialization variables if present. May be @b NULL if the variable is not a communication variable.
        /// </summary>
        public CommunicationVariable CommunicationVariable
        {
            get { return m_communication_variable; }
        }

        /// <summary>
        /// Gets parent node of the variable. May be @b NULL if the variable is not a system or I/O variable.
        /// </summary>
        public FunctionNode ParentNode
        {
            get { return m_parent_node; }
        }

        /// <summary>
        /// Gets or sets variable access guid returned by client after it registers this variable item. Initially @b Guid.Empty.
        /// </summary>
        public Guid AccessGUID
        {
            get { return m_access_guid; }
            set { m_access_guid = value; }
        }

        /// <summary>
        /// Gets or sets value indicating that this variable should be available to OPC interface.
        /// </summary>
        public bool OPCVisible
        {
            get { return m_opc_visible; }
            set { m_opc_visible = value; }
        }

        /// <summary>
        /// Gets or sets current variable name prefix (to determine origin).
        /// </summary>
        public string VariableNamePrefix
        {
            get { return m_variable_name_prefix; }
            set { m_variable_name_prefix = value; }
        }

        #endregion

        #region Synchronization members

        /// <summary>
        /// Exposes the same lock that guards the writing state, so callers can group several state
        /// calls into one atomic step.
        /// </summary>
        public object SyncRoot
        {
            get { return m_writing_state_lock; }
        }

        /// <summary>
        /// Gets information telling what kind of this variable is.
        /// </summary>
        public VariableOrigin VariableOrigin
        {
            get { return m_variable_origin; }
        }

        /// <summary>
        /// Gets current state while writing variable value. Resets the state when the waiting is expired.
        /// </summary>
        /// <remarks>
        /// This member is thread safe.
        /// </remarks>
        public WritingState CurrentWritingState
        {
            get 
            {
                lock (m_writing_state_lock)
                {
                    // With no write pending, the expiration is cleared so a stale deadline can
                    // never apply to a later WaitForRead.
                    if (m_writing_state == WritingState.None)
                    {
                        m_writing_state_waiting_expiration = DateTime.MinValue;
                    }
                    else if (DateTime.UtcNow >= m_writing_state_waiting_expiration)
                    {
                        m_writing_state_waiting_expiration = DateTime.MinValue;
                        m_writing_state = WritingState.None;
                    }
                    return m_writing_state;
                }
            }
        }

        #endregion

        #region Access functions

        /// <summary>
        /// Sets pointer to @b CommunicationVariable and @b IVariable holding current values.
        /// </summary>
        /// <remarks>This function is internal since it is used when replacing variables during reinitializing from database.</remarks>
        internal void SetVariables(
            CommunicationVariable comm_var,
            IVariable engine_var
            )
        {
            // Neither argument is checked here, so a null engine variable can replace the non-null
            // one set in the constructor.
            m_communication_variable = comm_var;
            m_engine_variable = engine_var;
        }

        #endregion

        #region Writing state functions

        /// <summary>
        /// Resets writing state. This function is thread safe.
        /// </summary>
        public void ResetWriteState()
        {
            lock (m_writing_state_lock)
            {
                m_writing_state_waiting_expiration = DateTime.MinValue;
                m_writing_state = WritingState.None;
            }
        }

        /// <summary>
        /// Sets state to @b WaitingForWrite and sets expiration to 15 seconds ahead. This function is thread safe.
        /// </summary>
        public void WaitForWrite()
        {
            lock (m_writing_state_lock)
            {
                // Uses UTC so the 15-second window is not shifted by daylight-saving changes.
                m_writing_state_waiting_expiration = DateTime.UtcNow + TimeSpan.FromSeconds(15);
                m_writing_state = WritingState.WaitingForWrite;
            }
        }

        /// <summary>
        /// Sets state to @b WaitingForRead and does not change expiration. This function is thread safe.
        /// </summary>
        public void WaitForRead()
        {
            lock (m_writing_state_lock)
            {
                // Keeps the current deadline: after WaitForWrite the read wait ends at the same
                // 15-second mark, but with no write pending the deadline is MinValue, so the next
                // read of CurrentWritingState returns None.
                m_writing_state = WritingState.WaitingForRead;
            }
        }

        #endregion

        #region Misc

        /// <summary>
        /// Clones software variable item.
        /// </summary>
        /// <param name="generate_new_guid">Generates new guid and returns the item with it. Do not set when using saved guid (i.e. when reinitializing).</param>
        /// <returns>Cloned variable item.</returns>
        public VariableItem CloneSWItem(bool generate_new_guid)
        {
            // The copy is named "<name>-Copy"; without a new guid it keeps the source guid, so
            // both cannot share one store key.
            IVariable engine_clone = IVariable.CreateVariable(m_engine_variable, m_engine_variable.Name + "-Copy");
            if (generate_new_guid)
                engine_clone.GUID = Guid.NewGuid();
            // Always builds an SW item, whatever the origin of the source item.
            return new VariableItem(engine_clone);
        }

        #endregion
    }
}
