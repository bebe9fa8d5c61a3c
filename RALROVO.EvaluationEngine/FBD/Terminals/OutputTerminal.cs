/*
 * Defines an output terminal that starts non-essential and owns a 64-bit mode variable named after
 * the terminal plus "_man_mode" (terminal "Out1" gives "Out1_man_mode"), with an empty unit,
 * initial value 0, the terminal's parent node and attributes NowAndGood.
 */
using RALROVO.EvaluationEngine.FBD.Variables;

namespace RALROVO.EvaluationEngine.FBD.Terminals {
    public class OutputTerminal : Terminal {
        private bool m_essential;
        private Int64Variable m_output_mode;
        public bool Essential { get { return m_essential; } set { m_essential = value; } }
        public Int64Variable OutputMode { get { return m_output_mode; } set { m_output_mode = value; } }

        public OutputTerminal(TerminalParameters parameters) : base(parameters) {
            m_essential = false;
            m_output_mode = new Int64Variable(parameters.Name + "_man_mode", "", 0, parameters.ParentNode);
            m_output_mode.ValueAttrs = ValueAttributes.NowAndGood;
        }
    }
}
