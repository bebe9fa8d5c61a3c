using System;
using System.Xml;
using System.Collections;

using RALROVO.EvaluationEngine.FBD.Terminals;
using RALROVO.EvaluationEngine.FBD.Variables;


namespace RALROVO.EvaluationEngine.FBD
{
	/// <summary>
	/// Base class for all nodes that can be executed by evaluation engine.
	/// </summary>
	public abstract class FunctionNode 
	{
		#region Constants
		/// <summary>
		/// Maximum number of inputs of a node.
		/// </summary>
		public const int MAX_NUMBER_OF_INPUTS = 16;

		/// <summary>
		/// This constant defines machine tollerance for comparing numbers (doubles)
		/// If numbers difference is greater than MACHINE_EPSILON, then they are
		/// consider to be diffrent, otherwise they are considered to be same.
		/// 
		/// HINT!!! If you change this constant, be sure to rust code that depends on it!!! :(
		/// </summary>		
		public const double MACHINE_EPSILON = 0.00000001;
		
		/// <summary>
		/// Gets the default timespan to delay changes in FN from taking place.
		/// </summary>
		public static readonly TimeSpan DefaultFunctionNodeSaveDelay = TimeSpan.FromHours(6);
		#endregion

		#region Constructor

		public FunctionNode(Guid guid)
		{ 
			// An empty GUID means that the caller wants a fresh identity, so a new one is
			// generated.
			if(guid==Guid.Empty)
			{
				this.m_guid = Guid.NewGuid();
			}
			else
			{
				m_guid = guid;
			}

			// This placeholder name stays until NodeName is set.
			m_node_name = "???";
		}


		#endregion

		#region Class for keeping track of variables
		/// <summary>
		/// This stores a 64 bit integer, and the previous value.
		/// The difference can always be recalled as a double.
		/// </summary>
		public class Int64VariableMemory
		{
			private long m_last;
			private long m_current;

			/// <summary>
			/// Setting last and current to the same value makes IsChanged false and Difference zero
			/// until the next assignment to Val.
			/// </summary>
			public void Initialize(long currentlast)
			{
				m_last = m_current = currentlast;
			}

			public void Initialize(long current, long last)
			{
				m_last = last;
				m_current = current;
			}

			/// <summary>
			/// The subtraction is unchecked. Values far apart can wrap, for example long.MaxValue
			/// minus -1.
			/// </summary>
			public long Difference { get { return m_current - m_last; } }

			public long Val 
			{
				get{ return m_current; }
				// Each assignment shifts the current value into last, so the history is exactly
				// one step deep. Assigning the same value twice makes IsChanged false.
				set
				{
					m_last = m_current;
					m_current = value;
				}
			}
			public long LastVal { get { return m_last; } }

			public bool IsChanged { get { return (m_last != m_current); } }
		}

		/// <summary>
		/// This stores a double (64 bit float), and the previous value.
		/// The difference can always be recalled as a double.
		/// </summary>
		public class DoubleVariableMemory
		{
			private double m_last;
			private double m_current;

			public void Initialize(double currentlast)
			{
				m_last = m_current = currentlast;
			}

			public void Initialize(double current, double last)
			{
				m_last = last;
				m_current = current;
			}

			public double Difference { get { return m_current - m_last; } }

			public double Val 
			{
				get{ return m_current; }
				set
				{
					m_last = m_current;
					m_current = value;
				}
			}
			public double LastVal { get { return m_last; } }

			public bool IsChanged 
			{ 
				get
				{ 
					// The values count as changed only when they differ by at least
					// MACHINE_EPSILON (1e-8). For example, 1.0 against 1.000000005 is not a
					// change. If either value is NaN the comparison is false, so no change is
					// reported.
					if (  ( Math.Abs(m_last - m_current) )  >= FunctionNode.MACHINE_EPSILON)
                        return true;
					
					return false;
				}
			}
		}

		/// <summary>
		/// This stores a Boolean value, and the previous value.
		/// </summary>
		public class BoolVariableMemory
		{
			private bool m_last;
			private bool m_current;

			public void Initialize(bool currentandlast)
			{
				m_last = m_current = currentandlast;
			}

			public void Initialize(bool current,bool last)
			{
				m_last = last;
				m_current = current;
			}
			public bool Val 
			{
				get{ return m_current; }
				set
				{
					m_last = m_current;
					m_current = value;
				}
			}
			public bool LastVal { get { return m_last; } }

			/// <summary>
			/// Edges compare only the last two assignments, so an edge is reported for one step and
			/// cleared by the next write.
			/// </summary>
			public bool IsRisingEdge { get { return ((m_last == false) && (m_current == true)); } }
			public bool IsFallingEdge { get { return ((m_last == true) && (m_current == false)); } }
		}
		#endregion

		#region Manipulating with Node properties and GUID properties

		/// <summary>
		/// Estimates whether input xml_reader points to the end element (tag is matched
		/// by identifier Properties and its end element type is observed). 
		/// </summary>
		/// <param name="xml_reader">Reader to observe.</param>
		/// <returns>True if xml_reader points to the end element of Properties xml element.</returns>
		public static bool IsTerminatingTagOfProperties(XmlReader xml_reader)
		{
			// This matches only the closing Properties tag. An opening or empty-element Properties
			// tag does not match.
			return ( xml_reader.LocalName == "Properties" && 
					(xml_reader.NodeType == XmlNodeType.EndElement) );
			
		}

		/// <summary>
		/// Returns data unique to a certain node, such as bitmaps, strings, user defined node script, etc...
		/// </summary>
        /// <returns>Dependant data.</returns>
		public virtual byte [] GetNodeSpecificData()
		{
			return null;
		}
		#endregion
		#region Manipulating with nodes
		/// <summary>
		/// Save node properties to XML.
		/// </summary>
		/// <param name="writer">XML writer to write on.</param>
		public virtual void SaveToXML(XmlWriter writer) 
		{
			return;
		}

		/// <summary>
		/// Gets all manual properties of a node.
		/// </summary>
		public virtual IDictionary GetNodeStateProperties() 
		{
			return null;
		}
		
		/// <summary>
		/// Load node properties from XML.
		/// </summary>
		/// <param name="node_reader">XML reader to read from.</param>
		/// <param name="engine">Evaluation engine.</param>
		public virtual void LoadFromXML(XmlReader node_reader, Evaluation engine) 
		{
			return;
		}
		#endregion

		#region Node manual outputs
		/// <summary>
		/// Replace all manual outputs with the default values.
		/// </summary>
		public virtual void ReplaceManualOutputs()
		{
			if(Outputs != null)
			{
				for( int i=0; i<Outputs.TerminalsListLength; i++ )
				{			
					OutputTerminal terminal = Terminal.SafeTypeCastToOutputTerminal(Outputs.TerminalsList[i]);

					if(terminal==null) 
					{
						continue;
					}
				
					if(terminal.AttachedVariable!=null)
					{
						// A manual output is reset to its default value. Any other mode only
						// commits its current value, so pending values are published either way.
						if(terminal.OutputMode.GetInt64Value()==((long) OutputMode.Manual))
						{
							// Alarm state variables are forced through ForceValueImage with the
							// attributes of the default value instead of CopyTo.
							AlarmStateVariable asv = terminal.AttachedVariable 
												   as AlarmStateVariable;
							
							if(asv==null)
							{
								terminal.DefaultValue.CopyTo(terminal.AttachedVariable);
								// Bad communication quality is replaced only when the variable did
								// not copy a communication error.
								terminal.AttachedVariable.CommitValue(true, !terminal.AttachedVariable.CopyCommError);
							}
							else
							{
								ValueAttributes value_attributes;
								long value = terminal.DefaultValue.GetInt64Value(out value_attributes);
								asv.ForceValueImage(value, value_attributes);
								asv.CommitValue(true, !asv.CopyCommError);
							}
						}
						else
						{
							terminal.AttachedVariable.CommitValue(true, !terminal.AttachedVariable.CopyCommError);
						}
					}
				}
			}
		}
		
		#endregion		

		#region Node evaluation

		/// <summary>
		/// Function to evaluate node.
		/// </summary>
		/// <param name="environment">Environment that provides all necessary data for node evaluations.</param>
		public abstract void Evaluate(Environment environment);

		/// <summary>
		/// Function to initialize node. Node must override the initialization
		/// function and initialize all memory, states and other stuff that can
		/// be used during evaluation.
		/// </summary>
		/// <param name="environment">Environment.</param>
		/// <param name="reason">Reason why node is being initialized.</param>
		public abstract void Initialize(Environment environment, InitializationReason reason);

		#endregion

		#region Variables and Terminals

		/// <summary>
		/// This abstract property must be overrided by derived classes and must
		/// return collection of input terminals. Terminals are enveloped in this
		/// collection to simply the access.
		/// </summary>
		public abstract TerminalCollection Inputs 
		{
			get;
		}
		
		/// <summary>
		/// This abstract property must be overrided by derived classes and must
		/// return collection of output terminals. Terminals are enveloped in this
		/// collection to simply the access.
		/// </summary>
		public abstract TerminalCollection Outputs 
		{
			get;
		}

		/// <summary>
		/// This abstract property must be overrided by derived classes and must
		/// return collection of parametar terminals. Terminals are enveloped in this
		/// collection to simply the access.
		/// </summary>
		public abstract TerminalCollection Parameters 
		{
			get;
		}

		#endregion

		#region UserControlAndUserNodeMembers
		
		/// <summary>
		/// If true, this node instance is user node member. Otherwise it
		/// is not.
		/// </summary>
		public bool IsUserNodeMember {
			get {return false;}
		}

		/// <summary>
		/// Check that node is function or user node member.
		/// If node is a user node member, return its instance of UserNode,
		/// otherwise return null.
		/// </summary>		
		public virtual FunctionNode MemberOfUserNode
		{
			get {return null;}
			set {}
		}

		/// <summary>
		/// Activate node. Call this in order to "turn on" a node
		/// and to schedule all its needed subfunctions.
		/// </summary>
		/// <param name="node_activation">Node activation structure.</param>
		public virtual void ActivateSubfunction(NodeActivation node_activation) {}

		#endregion
		
		/// <summary>
		/// Gets the generation of a FN (Generation of a FN doesn't have connection to anything at the moment).
		/// </summary>
		public uint Generation
		{
			get
			{
				return m_generation;
			}
			set
			{
				m_generation = value;
			}
		}

		/// <summary>
		/// Node user lead name. This function returns node user name. This
		/// name could be modified by engine_api to describe unique name.
		/// </summary> 
		public string NodeName
		{
			// Dots are replaced with underscores, so for example "a.b" becomes "a_b". Dots appear
			// to separate path segments, as in transparent terminal names, so a node name cannot
			// add segments. A null value throws.
			set {m_node_name = value.Replace('.', '_');}
			get {return m_node_name;}
		}

		/// <summary>
		/// Node variable alarm prefix name. This name is the name of the 
		/// node instance variable user name.
		/// </summary>
		public string VariableNamePrefix
		{
			set {m_variable_name_prefix = value;}
			get {return m_variable_name_prefix;}
		}
		
		/// <summary>
		/// Returns node GUID value.
		/// </summary>
		public Guid GUID 
		{
			get {return m_guid;}
			set {m_guid = value;}
		}
		
		/// <summary>
		/// Checks if two nodes are the same. The criteria is if they is considered to
		/// be of the same class.
		/// </summary>
		/// <param name="other">Node to compare with.</param>
		/// <returns>true, if the nodes are of the same class.</returns>
		public virtual bool TypeEquals(FunctionNode other)
		{
			// This throws if other is null.
			return (other.GetType() == this.GetType());
		}
		
		/// <summary>
		/// Copies the values from the first collection to the second.
		/// </summary>
		/// <param name="src_collection">Source terminal collection.</param>
		/// <param name="dst_collection">Destination terminal collection.</param>
		private void CopyCollection(TerminalCollection src_collection, TerminalCollection dst_collection)
		{
			if(src_collection==null) { return; }

			// Terminals are matched by name, not by order, and names missing from the destination
			// are skipped. A null destination collection throws.
			foreach(DictionaryEntry kvp in src_collection)
			{
				Terminal src_terminal = kvp.Value as Terminal;
				if(src_terminal==null) {continue;}

				Terminal dst_terminal = dst_collection[src_terminal.Name];
				if(dst_terminal==null){continue;}

				dst_terminal.Status = src_terminal.Status;

				if(dst_terminal.DefaultValue !=null && src_terminal.DefaultValue !=null)
				{		
					// The unit is set before the copy and commit, so the committed default value
					// carries the source unit.
					dst_terminal.DefaultValue.Unit= src_terminal.DefaultValue.Unit;

					src_terminal.DefaultValue.CopyTo(dst_terminal.DefaultValue);

					// The default value is committed without marking it written, and bad
					// communication quality may be replaced.
					dst_terminal.DefaultValue.CommitValue(
						false,true);
				}
				
				SlaveTerminal ss_terminal = Terminal.SafeTypeCastToSlaveTerminal(src_terminal);
				SlaveTerminal sd_terminal = Terminal.SafeTypeCastToSlaveTerminal(dst_terminal);

				if(ss_terminal!=null && sd_terminal!=null)
				{
					sd_terminal.Negated = ss_terminal.Negated;
				}

				OutputTerminal os_terminal = Terminal.SafeTypeCastToOutputTerminal(src_terminal);
				OutputTerminal od_terminal = Terminal.SafeTypeCastToOutputTerminal(dst_terminal);

				if(os_terminal!=null && od_terminal!=null)
				{
					// The output mode is copied and committed as well, so ReplaceManualOutputs on
					// the new node sees the same mode.
					os_terminal.OutputMode.CopyTo(od_terminal.OutputMode);

					od_terminal.OutputMode.CommitValue(
						false,true);

					if(os_terminal.AttachedVariable != null && od_terminal.AttachedVariable != null)
					{
						od_terminal.AttachedVariable.Unit = os_terminal.AttachedVariable.Unit;
					}
				}
			}
		}
		
		/// <summary>
		/// Copies all terminals to a new node.
		/// </summary>
		/// <param name="new_node">The new node to copy the terminal values to.</param>
		/// <remarks>This will only work if the nodes has the same number of terminals.</remarks>
		public void CopyTerminals(FunctionNode new_node)
		{
			CopyCollection(this.Inputs, new_node.Inputs);
			CopyCollection(this.Parameters, new_node.Parameters);
			CopyCollection(this.Outputs, new_node.Outputs);
		}


		/// <summary>
		/// Clone node function. Clone node with new guid without incrementing
		/// instance count in the user nodes.
		///
		/// WARNING:
		///		VirtualClone used by node replacement in the custom logic fbds!!!
		///		if it returns not a new node it will break thing in the test engine.
		///		Nodes are replaced only in commands:
		///		 - place a node
		///		 - edit user-defined node
		/// </summary>
		/// <param name="guid">Guid for new node or Guid.Empty</param>
		/// <returns>Cloned node.</returns>
		public abstract FunctionNode VirtualClone(Guid guid);

		/// <summary>
		/// Check if the node is a obsolete node or not.
		/// </summary>
		/// <returns>True if the node is obsolete.</returns>
		public virtual bool IsObsoleteNode()
		{
			return false; // by default all nodes are not obsolete
		}


		/// <summary>
		/// Generation from last calculation.
		/// </summary>
		private uint m_generation = uint.MaxValue - 1;

		/// <summary>
		/// GUID for an instance of a node.
		/// </summary>
		protected Guid m_guid;
		
		/// <summary>
		/// Node user lead name.
		/// </summary>
		private string m_node_name;

		/// <summary>
		/// Node variable alarm prefix name.
		/// </summary>
		private string m_variable_name_prefix;
		public class TimeVal
		{
			private double time;
			private double val;

			public double Val { get { return val; } }
			public double Time { get { return time; } }

			public TimeVal()
			{
				time = val = 0;
			}

			public TimeVal(double time, double val)
			{
				this.time = time;
				this.val = val;
			}
		}

		/// <summary>
		/// This accumulates sums of time and value so that averages can be read at any time. It
		/// holds no individual samples.
		/// </summary>
		public class C2_Buffer
		{
			private double buffer;
			private double buffer_t;
			private Int64 buffer_count;
			
			public double AverageValue
			{
				get 
				{
					// An empty buffer reports 0 instead of dividing by zero.
					if (buffer_count == 0) { return (double)0; }
					return (double)buffer / (double)buffer_count; 
				}
			}

			public double AverageTime
			{
				get 
				{
					if (buffer_count == 0) { return (double)0; }
					return (double)buffer_t / (double)buffer_count;
				}
			}

			public TimeVal AverageTimeVal
			{
				get 
				{
					if (buffer_count == 0) { return new TimeVal(0,0); }
					return new TimeVal((double)buffer_t / (double)buffer_count, 
									   (double)buffer / (double)buffer_count);
				}
			}

			public Int64 BufferCount { get { return buffer_count; } }

			public C2_Buffer()
			{
				Clear();
			}
			
			public void Clear()
			{
				buffer = buffer_t = 0;
				buffer_count = 0;
			}
			
			/// <summary>
			/// The sums grow without bound until Clear is called. Very large sums lose precision in
			/// a double.
			/// </summary>
			public void Add(double time, double val)
			{
				buffer_t += time;
				buffer += val;
				buffer_count ++;
			}

			public void Add(TimeVal val)
			{
				Add(val.Time, val.Val);
			}
		}
	}
}
