using System;

using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;
using RALROVO.EvaluationEngine.FBD.Terminals;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
	/// <summary>
	/// Represents an (HW/SW) variable in the evaluation engine.
	/// Remark: Variables are always set in the pre-evaluation phase and not
	/// read back in the post-evaluation phase (they are not OUT)
	/// </summary>
	public class VariableItem
	{
		//generic definition of a variable
		private IVariable m_engine_variable;
        /// <summary>
        /// Null for software and node-bound items; only the hardware constructor supplies one, and
        /// Access falls back to read and write when it is null.
        /// </summary>
        private CommunicationVariable m_communication_variable;
		private FunctionNode m_parent_node;

        private Guid m_access_guid;

		/// <summary>
		/// UTC moment after which a pending writing state lapses back to None; MinValue while no
		/// wait is active.
		/// </summary>
		private DateTime m_writing_state_waiting_expiration;
        private WritingState m_writing_state;
        /// <summary>
        /// Guards both writing-state fields and is handed out through SyncRoot, so callers can hold
        /// it across several calls.
        /// </summary>
        private object m_writing_state_lock = new object();


        private VariableOrigin m_variable_origin; //how the variable came to use?
        private string m_variable_name_prefix; //adds prefix to the variable name (for debugging purposes)

        private bool m_opc_visible;
        /// <summary>
        /// Software item with no communication variable and no parent node, prefixed "SW".
        /// </summary>
        public VariableItem(IVariable engine_variable)
            : this(engine_variable, null, null, VariableOrigin.SW)
		{
			m_variable_name_prefix = "SW";			
		}
		public VariableItem(IVariable engine_variable, string name_prefix, VariableOrigin origin)
            : this(engine_variable, null, null, origin)
		{
			m_variable_name_prefix = name_prefix;			
		}
        /// <summary>
        /// Hardware item; the communication variable is required and comm errors are copied into
        /// the engine variable.
        /// </summary>
        public VariableItem(IVariable engine_variable, CommunicationVariable communication_variable)
            : this(engine_variable, communication_variable, null, VariableOrigin.HW)
		{
            if (communication_variable == null)
                throw new ArgumentException("The communication_variable cannot be null", "communication_variable");

            m_variable_name_prefix = "HW";

            // Overrides the false default set by the private constructor, which has already run by
            // this point.
            engine_variable.CopyCommError = true;
		}
        /// <summary>
        /// Node-bound item; the engine variable is attached to the node and takes the node's name
        /// prefix.
        /// </summary>
        public VariableItem(IVariable engine_variable, FunctionNode parent_node, VariableOrigin variable_origin)
            : this(engine_variable, null, parent_node, variable_origin)
		{
			if(parent_node==null)
				throw new ArgumentException("The parent_node cannot be null", "parent_node");

            // HW and SW are reserved for the other constructors.
            if (variable_origin == VariableOrigin.SW || variable_origin == VariableOrigin.HW)
				throw new ArgumentException("The variable_origin cannot be HW or SW", "variable_origin");

			engine_variable.ParentNode = parent_node;
			m_variable_name_prefix = parent_node.VariableNamePrefix;			
		}

        /// <summary>
        /// Common initialisation; the public constructors run their own checks and prefix
        /// assignment after this body.
        /// </summary>
        private VariableItem(IVariable engine_variable, CommunicationVariable communication_variable,
            FunctionNode parent_node, VariableOrigin variable_origin)
		{
            if (engine_variable == null)
                throw new ArgumentException("The engine_variable cannot be null", "engine_variable");

            //default value
            engine_variable.CopyCommError = false;

            // An empty GUID marks the item as not yet assigned to an access group.
            m_access_guid = Guid.Empty;

			m_engine_variable = engine_variable;
            m_communication_variable = communication_variable;
			m_parent_node = parent_node;
			m_variable_origin=variable_origin;

			m_writing_state_waiting_expiration=DateTime.MinValue;
			m_writing_state=WritingState.None;
            m_opc_visible = false;

            // Placeholder only; every public constructor overwrites the prefix after this body.
            m_variable_name_prefix = "";
		}

        /// <summary>
        /// This function tries to extract an output terminal bounded with the variable.
        /// </summary>
        /// <param name="variable">The variable.</param>
        /// <param name="origin">The variable's origin. Determines the final form of terminal name.</param>
        public static OutputTerminal ExtractOutputTerminal(IVariable variable, VariableOrigin origin)
        {
            if (variable != null)
            {
                // Without a parent node the terminal name cannot be derived, so the method returns
                // null.
                FunctionNode parent = variable.ParentNode;
                if (parent != null)
                {
                    // Any failure (short name, unknown terminal, failed cast) is swallowed and the
                    // method returns null.
                    try
                    {
                        //variable name is a string combination of parent node name and output terminal name
                        //substring parent node's name, trim '.', and you'll get the terminal's name
                        string term_name_part = variable.Name.Substring(parent.NodeName.Length);
                        // Example: node "N1" with variable "N1.Out" gives ".Out", then "Out" once
                        // the dot is trimmed.
                        term_name_part = term_name_part.TrimStart(new char[] { '.' });

                        switch (origin)
                        {
                            case VariableOrigin.OutputManualValue:
                                // Drops an eight-character suffix from the end of the terminal
                                // name part before the lookup.
                                term_name_part = term_name_part.Substring(0, term_name_part.Length - 8);
                                return Terminal.SafeTypeCastToOutputTerminal(parent.Outputs[term_name_part]);

                            case VariableOrigin.OutputMode:
                                // Drops a nine-character suffix from the end of the terminal name
                                // part before the lookup.
                                term_name_part = term_name_part.Substring(0, term_name_part.Length - 9);
                                return Terminal.SafeTypeCastToOutputTerminal(parent.Outputs[term_name_part]);

                            case VariableOrigin.OutputAutomaticValue:
                                return Terminal.SafeTypeCastToOutputTerminal(parent.Outputs[term_name_part]);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // Also reached for any origin not handled by the switch.
            return null;
        }

        public ValueAccess Access
        {
            get
            {
                // Items without a communication variable are treated as fully readable and
                // writable.
                if(m_communication_variable != null)
                    return m_communication_variable.Access;
                else
                    return ValueAccess.Read | ValueAccess.Write;
            }
        }
        /// <summary>
        /// Retrieves the m_engine_variable object.
        /// </summary>
        public IVariable EngineVariable
        {
            get
            {
                return m_engine_variable;
            }
        }
        /// <summary>
        /// Retrieves the communication variable.
        /// </summary>
        public CommunicationVariable CommunicationVariable
        {
            get
            {
                return m_communication_variable;
            }
        }
        /// <summary>
        /// Get the parent function node.
        /// </summary>
        public FunctionNode ParentNode
        {
            get
            {
                return m_parent_node;
            }
        }
        /// <summary>
        /// Gets/sets variable's GUID OPC group.
        /// </summary>
        public Guid AccessGUID
        {
            get
            {
                return m_access_guid;
            }
            set
            {
                m_access_guid = value;
            }
        }
        /// <summary>
        /// Gets / Sets wether the variable should be exposed to the OPC server or not
        /// </summary>
        public bool OPCVisible
        {
            get
            {
                return m_opc_visible;
            }
            set
            {
                m_opc_visible = value;
            }
        }
        /// <summary>
        /// Gets/sets variable name prefix.
        /// </summary>
        public string VariableNamePrefix
        {
            get
            {
                return m_variable_name_prefix;
            }
            set
            {
                m_variable_name_prefix = value;
            }
        }
        /// <summary>
        /// Gets the reference to the synchronization root object
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return m_writing_state_lock;
            }
        }
        /// <summary>
        /// Gets variable origin.
        /// </summary>
        public VariableOrigin VariableOrigin
        {
            get
            {
                return m_variable_origin;
            }
        }

		/// <summary>
		/// Gets active writing state. This function is thread-safe and blocks access from other thread until the state is read.
		/// </summary>
        public WritingState CurrentWritingState
        {
            get
            {
                // Reading this property can change the state: an expired wait is cleared here, so
                // the value only drops back to None when someone reads it.
                lock (m_writing_state_lock)
                {
                    if (m_writing_state != WritingState.None)
                    {
                        // Applies to both waiting states, but only WaitForWrite sets an expiry; a
                        // read wait keeps whatever expiry was already stored.
                        if (DateTime.UtcNow >= m_writing_state_waiting_expiration)
                        {
                            m_writing_state_waiting_expiration = DateTime.MinValue;
                            m_writing_state = WritingState.None;
                        }
                    }
                    else
                    {
                        // Keeps the expiry at MinValue whenever no wait is pending.
                        m_writing_state_waiting_expiration = DateTime.MinValue;
                    }

                    return m_writing_state;
                }
            }
        }

        /// <summary>
        /// This function is needed by the SW to allow parameter re-load
        /// </summary>
        internal void SetVariables(CommunicationVariable comm_var, IVariable engine_var)
        {
            // Replaces both references without taking the writing-state lock and without changing
            // origin or prefix.
            m_communication_variable = comm_var;
            m_engine_variable = engine_var;
        }

		/// <summary>
		/// Resets processing state. This function is thread-safe.
		/// </summary>
		public void ResetWriteState()
		{
			lock(m_writing_state_lock)
			{
				m_writing_state_waiting_expiration=DateTime.MinValue;
				m_writing_state=WritingState.None;
			}
		}

		/// <summary>
		/// Indicates that the variable is waiting to be written. This functions is thread-safe.
		/// </summary>
		public void WaitForWrite()
		{
			lock(m_writing_state_lock)
			{
				// A write wait lapses 15 seconds after it is requested unless it is reset first.
				m_writing_state_waiting_expiration=DateTime.UtcNow + TimeSpan.FromSeconds(15);
				m_writing_state=WritingState.WaitingForWrite;
			}
		}

		/// <summary>
		/// Indicates that the variable is waiting to be read. This functions is thread-safe.
		/// </summary>
		public void WaitForRead()
		{
			lock(m_writing_state_lock)
			{
                // The expiry is left unchanged, so a read wait requested after a write wait lapses
                // at that write's deadline, and one requested from None lapses on the next read.
                m_writing_state = WritingState.WaitingForRead;
			}
		}

        /// <summary>
        /// Always produces a software item, whatever this item's origin; the copy is named after
        /// the original with a "-Copy" suffix.
        /// </summary>
        public VariableItem CloneSWItem(bool generate_new_guid)
        {
            IVariable engine_variable = IVariable.CreateVariable(m_engine_variable, m_engine_variable.Name + "-Copy");
            // When false, the copy keeps whatever GUID CreateVariable gives it.
            if (generate_new_guid)
                engine_variable.GUID = Guid.NewGuid();
            return new VariableItem(engine_variable);
        }
	}
}
