/*
 * Abstract base for function block nodes. Subclasses supply the input, output and parameter
 * terminal collections, plus Evaluate, Initialize and VirtualClone. The base keeps the node's
 * identity (GUID, name, variable prefix, generation counter) and adds behaviour that walks those
 * collections through the abstract properties, so it sees whatever terminals a subclass exposes.
 * The nested memory classes each hold a current and a previous value: every assignment to Val
 * shifts current into last, which lets a block detect changes and edges between evaluations.
 * C2_Buffer keeps running sums of times and values so averages can be taken later.
 */
using System; using static System.Math;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;

using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.IOAlarm;

using RALROVO.EvaluationEngine.FBD.Terminals;
using RALROVO.EvaluationEngine.FBD.Variables;

namespace RALROVO.EvaluationEngine.FBD
{
  /// <summary>
  /// Base class for all functions.
  /// </summary>
  public abstract class FunctionNode
  {
    private uint m_generation = 0xFFFFFFFE;
    
    protected Guid m_guid;

    private string m_node_name;
    private string m_variable_name_prefix;

    public const int             MAX_NUMBER_OF_INPUTS         = 16;
    public const double          MACHINE_EPSILON              = 0.00000001;
    public static readonly TimeSpan DefaultFunctionNodeSaveDelay = TimeSpan.FromHours(6);

    /// <summary>
    /// An empty GUID is replaced by a freshly generated one, so a node built with Guid.Empty still
    /// gets a non-empty identity. The name stays "???" until NodeName is assigned.
    /// </summary>
    public FunctionNode (Guid guid)
    {
      if (guid == Guid.Empty) m_guid = Guid.NewGuid();
      else m_guid = guid;
      
      m_node_name = "???";
    }

    public static bool IsTerminatingTagOfProperties(XmlReader xml_reader)
    {
      // Both tests are needed: the opening <Properties> tag has the same local name but is a start
      // element, so it returns false. Only the closing tag returns true.
      return xml_reader.LocalName == "Properties" && xml_reader.NodeType == XmlNodeType.EndElement;
    }

    public abstract TerminalCollection Inputs  {get;}
    public abstract TerminalCollection Outputs {get;}
    public abstract TerminalCollection Parameters {get;}
    
    public abstract void Evaluate(Environment environment);
    /// <summary>
    /// nodes that inherit from subfunction must call base Initialize at their beginning of the method
    /// </summary>
    public abstract void Initialize(Environment environment, InitializationReason reason);
    public abstract FunctionNode VirtualClone(Guid guid);

    /// <summary>
    /// Value used for determining whether FB node has been initialized.
    /// This value SHOULD NOT be changed by FB implementations.
    /// </summary>
    public uint Generation
    {
      get { return m_generation; }
      set { m_generation = value; }
    }

    public string NodeName
    {
      get { return m_node_name; }
      // Dots are turned into underscores, so "Pump.1" is stored as "Pump_1". A null value throws
      // here rather than being stored.
      set { m_node_name = value.Replace('.', '_'); }
    }

    public string VariableNamePrefix
    {
      get { return m_variable_name_prefix; }
      set { m_variable_name_prefix = value; }
    }

    public Guid GUID
    {
      get { return m_guid; }
      set { m_guid = value; }
    }

    public virtual byte [] GetNodeSpecificData()
    {
      return null;
    }

    public virtual void SaveToXML (XmlWriter writer)
    {
    }

    /// <summary>
    /// This default implementation returns null, which means "no properties".
    /// </summary>
    public virtual IDictionary GetNodeStateProperties ()
    {
      return null;
    }

    public virtual void LoadFromXML (XmlReader node_reader, Evaluation engine)
    {
    }

    public bool IsUserNodeMember
    {
      get { return false; }
    }

    public virtual FunctionNode MemberOfUserNode
    {
      get { return null;    }
      set {                 }
    }

    /// <summary>
    /// nahradi vsetky manual outputy ich implicitnou hodnotou -> volat ked nie su istote ci number of manual outputs bude volane zo takisto knihovnicky typ ako MX teda statickym methodou
    /// </summary>
    public virtual void ReplaceManualOutputs()
    {
      // Outputs in manual mode get their default value staged into the attached variable. Every
      // attached output, whether manual or not, is then committed with set_value_written true. Bad
      // communication quality may be replaced only when the variable's CopyCommError flag is
      // false.
      if (Outputs != null)
      {
        for (int i = 0; i < Outputs.TerminalsListLength; i++)
        {
          OutputTerminal tin = Terminal.SafeTypeCastToOutputTerminal((Terminal)(Outputs.TerminalsList[i]));
          if (tin != null && tin.AttachedVariable != null)
          {
            if(tin.OutputMode.GetInt64Value() == (int)OutputMode.Manual)
            {
              // Alarm state variables take the default through ForceValueImage, which stages the
              // whole value verbatim. A plain CopyTo would go through SetInt64Value, which keeps
              // the committed bits above the low byte and replaces only the low byte.
              if (tin.AttachedVariable is AlarmStateVariable)
              {
                ValueAttributes dummy;
                long manuval = tin.DefaultValue.GetInt64Value(out dummy);
                ((AlarmStateVariable)(tin.AttachedVariable)).ForceValueImage(manuval, dummy);
              }
              else tin.DefaultValue.CopyTo(tin.AttachedVariable);
            }
            IVariable iv = tin.AttachedVariable; 
            iv.CommitValue(true, !iv.CopyCommError);
          }
        }
      }
    }

    public virtual void ActivateSubfunction(NodeActivation node_activation)
    {
    }

    public virtual bool TypeEquals(FunctionNode other)
    {
      // Compares exact runtime types, so a subclass instance is never type-equal to an instance of
      // its base class.
      return other.GetType() == this.GetType();
    }

    /// <summary>
    /// for internal use only!
    /// </summary>
    private void CopyCollection (TerminalCollection src_collection, TerminalCollection dst_collection)
    {
      // Terminals are matched by name, and a source terminal with no same-named destination is
      // skipped. Status and default value (unit first, then value, then a commit without the
      // written flag) are copied for every matched pair. Negation is copied only when both are
      // slave terminals. For output terminals, the output mode and the attached variable's unit
      // are copied, but not the attached variable's value.
      if (src_collection == null) return;
      foreach (DictionaryEntry entry in src_collection)
      {
        Terminal src = (entry.Value as Terminal);
        if (src == null) continue;
        Terminal dst = dst_collection[src.Name];
        if (dst == null) continue;
        dst.Status = src.Status;
        if (dst.DefaultValue != null && src.DefaultValue != null)
        {
          dst.DefaultValue.Unit = src.DefaultValue.Unit;
          src.DefaultValue.CopyTo(dst.DefaultValue);
          dst.DefaultValue.CommitValue(false, true);
        }
        SlaveTerminal tinp_src = Terminal.SafeTypeCastToSlaveTerminal(src);
        SlaveTerminal tinp_dst = Terminal.SafeTypeCastToSlaveTerminal(dst);
        if (tinp_src != null && tinp_dst != null)
        {
          tinp_dst.Negated = tinp_src.Negated;
        }
        OutputTerminal outp_src = Terminal.SafeTypeCastToOutputTerminal(src);
        OutputTerminal outp_dst = Terminal.SafeTypeCastToOutputTerminal(dst);
        if (outp_src != null && outp_dst != null)
        {
          outp_src.OutputMode.CopyTo(outp_dst.OutputMode);
          outp_dst.OutputMode.CommitValue(false, true);
          if (outp_src.AttachedVariable != null && outp_dst.AttachedVariable != null)
          {
            outp_dst.AttachedVariable.Unit = outp_src.AttachedVariable.Unit;
          }
        }
      }
    }

    /// <summary>
    /// Inputs, parameters and outputs are copied in that order, and only into terminals that
    /// new_node already exposes under the same names.
    /// </summary>
    public void CopyTerminals(FunctionNode new_node)
    {
      CopyCollection(this.Inputs, new_node.Inputs);
      CopyCollection(this.Parameters, new_node.Parameters);
      CopyCollection(this.Outputs, new_node.Outputs); 
    }

    public virtual bool IsObsoleteNode()
    {
      return false;
    }

    #region Auxiliary Variable memory classes
    public class Int64VariableMemory
    {
      long m_last;
      long m_current;

      public Int64VariableMemory()
      {
      }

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
      /// Example: after Initialize(5) and then Val = 8, Difference is 3 and IsChanged is true.
      /// Setting Val = 8 again makes LastVal 8, so Difference becomes 0.
      /// </summary>
      public long Difference  {get {return m_current - m_last;}}
      
      public long Val
      {
        get
        {
          return m_current;
        }
        set 
        {
          m_last = m_current;
          m_current = value;
        }
      }

      public long LastVal
      {
        get {return m_last;}
      }

      public bool IsChanged
      {
        get {return !(m_last == m_current); }
      }
    }

    public class DoubleVariableMemory
    {
      double m_last;
      double m_current;

      public DoubleVariableMemory()
      {
      }

      public void Initialize(double currentlast)
      {
        m_last = m_current = currentlast;
      }

      public void Initialize(double current, double last)
      {
        m_last = last;
        m_current = current;
      }
      
      public double Difference  {get {return m_current - m_last;}}
      
      public double Val
      {
        get
        {
          return m_current;
        }
        set
        {
          m_last = m_current;
          m_current = value;
        }
      }

      public double LastVal
      {
        get {return m_last;}
      }

      public bool IsChanged
      {
        get 
        {
          // The test uses an absolute tolerance of 1e-8. Moving from 1.0 to 1.000000005 does not
          // count as a change, and a NaN difference also reports no change because the comparison
          // is false.
          if(Math.Abs(m_last - m_current) >= FunctionNode.MACHINE_EPSILON) return true;
          return false;
        }
      }
    }

    public class BoolVariableMemory
    {
      bool m_last;
      bool m_current;

      public BoolVariableMemory()
      {
      }

      public void Initialize(bool currentandlast)
      {
        m_last = m_current = currentandlast;
      }

      public void Initialize(bool current, bool last)
      {
        m_last = last;
        m_current = current;
      }
      
      public bool Val
      {
        get
        {
          return m_current;
        }
        set
        {
          m_last = m_current;
          m_current = value;
        }
      }

      public bool LastVal
      {
        get {return m_last;}
      }

      /// <summary>
      /// An edge lasts for exactly one assignment. After Initialize(false), Val = true gives a
      /// rising edge; a second Val = true clears it, because last is now true.
      /// </summary>
      public bool IsRisingEdge {get {return !m_last && m_current;}} 
      public bool IsFallingEdge{get {return m_last && !m_current;}} 
    }

    //class used in C2 and others
    public class TimeVal
    {
      double time;
      double val;

      public double Val {get{return val;}}
      public double Time {get{return time;}}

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

    public class C2_Buffer
    {
      double buffer;
      double buffer_t;
      long buffer_count;

      // uprednostnena metoda na vypocty podla c2
      public double AverageValue
      {
        get
        {
          // An empty buffer returns 0 instead of dividing by zero. With Add(1, 10) and Add(3, 20),
          // AverageTime is 2 and AverageValue is 15.
          if(this.buffer_count == 0) return 0;
          return buffer/(buffer_count);
        }
      }

      public double AverageTime
      {
        get
        {
          if(this.buffer_count == 0) return 0;
          return buffer_t/(buffer_count);
        }
      }

      public TimeVal AverageTimeVal
      {
        get
        {
          if(this.buffer_count == 0) return new TimeVal(0,0);
          return new TimeVal(buffer_t/(buffer_count), buffer/(buffer_count));
        }
      }

      public long BufferCount
      {
        get
        {
          return buffer_count;
        }
      }

      public C2_Buffer()
      {
        this.Clear();
      }

      public void Clear()
      {
        this.buffer = this.buffer_t = 0.0;
        this.buffer_count = 0;
      }

      public void Add(double time, double val)
      {
        this.buffer_t += time;
        this.buffer += val;
        this.buffer_count++;
      }

      public void Add(TimeVal val)
      {
        this.Add(val.Time, val.Val);
      }
    }//class C2_Buffer
    #endregion

  } //class FunctionNode
}
