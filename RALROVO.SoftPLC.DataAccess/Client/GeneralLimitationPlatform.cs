/*
 * Describes a TCP client platform whose only restrictions are a simplified-login flag and maximum
 * lengths for data requests and for set-value requests. These limits come either from a
 * ConnectionConfig's TCP native settings or from direct arguments. The capabilities object holds
 * the three values and accepts every function node type and every TCP message type.
 */
using System;
using RALROVO.EvaluationEngine.FBD.Platforms;

namespace RALROVO.SoftPLC.DataAccess.Client
{
    class GeneralLimitationPlatformCapabilities : ICapabilities
    {
        /// <summary>
        /// All three limits are fixed at construction, and the capabilities expose no setters.
        /// </summary>
        private Boolean m_only_simplified_login;
        private Int32 m_max_data_request_len;
        private Int32 m_set_value_len;

        public GeneralLimitationPlatformCapabilities(Boolean only_simplified_login, Int32 max_data_request_len, Int32 set_value_len)
        {
            m_only_simplified_login = only_simplified_login;
            m_max_data_request_len = max_data_request_len;
            m_set_value_len = set_value_len;
        }

        /// <summary>
        /// No node type is rejected, so the only limits reported are the login flag and the two
        /// lengths.
        /// </summary>
        public bool SupportsFunctionNode(string node_type_name)
        {
            return true;
        }

        public bool OnlySimplifiedLoginAvailable
        {
            get { return m_only_simplified_login; }
        }

        public bool SupportsTCPCommunicationMessage(string message_type_name)
        {
            return true;
        }

        public Int32 MaxRequestDataLen
        {
            get { return m_max_data_request_len; }
        }

        public Int32 MaxSetValuesLen
        {
            get { return m_set_value_len; }
        }

    };


    public class GeneralLimitationPlatform : IPlatform
    {
        private GeneralLimitationPlatformCapabilities m_capabilities;
        /// <summary>
        /// Fixed identifier shared by every instance and returned from GUID.
        /// </summary>
        private static readonly Guid m_platform_guid = new Guid("CE62BE6F-4416-49e3-B17D-66B0F4A31869");

        public GeneralLimitationPlatform(ConnectionConfig connection_config)
        {
            // Reads all three limits from the TCP native section of the config's platform
            // settings.
            m_capabilities = new GeneralLimitationPlatformCapabilities(connection_config.Platform.TCPNativeConfig.SimplifiedLogin,
                connection_config.Platform.TCPNativeConfig.MaxDataRequestLen, connection_config.Platform.TCPNativeConfig.MaxSetValueRequestLen);
        }

        public GeneralLimitationPlatform(Boolean simplifiedLogin, Int32 maxDataReqLen, Int32 maxDataSetLen)
        {
            m_capabilities = new GeneralLimitationPlatformCapabilities(simplifiedLogin, maxDataReqLen, maxDataSetLen);
        }

        public Guid GUID
        {
            get { return m_platform_guid; }
        }

        public string Name
        {
            get { return "General limitation platform"; }
        }

        public string Description
        {
            get { return "General TCP Client limitations"; }
        }

        public ICapabilities Capabilities
        {
            get { return m_capabilities; }
        }
    }
}
