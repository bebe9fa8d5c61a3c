/*
 * Bundles two untyped references, a device tool and its connected variables, into one object; the
 * constructor fixes both and they are exposed read-only.
 */
namespace RALROVO.EvaluationEngine.FBD.Platforms {
    public class DeviceToolAndConnectedVariables {
        private object m_device_tool;
        private object m_connected_variables;

        public object DeviceTool { get { return m_device_tool; } }
        public object ConnectedVariables { get { return m_connected_variables; } }

        public DeviceToolAndConnectedVariables(object device_tool, object connected_variables) {
            m_device_tool = device_tool;
            m_connected_variables = connected_variables;
        }
    }
}
