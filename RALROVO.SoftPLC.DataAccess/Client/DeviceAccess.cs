using RALROVO.SoftPLC.DataAccess.RemoteAccess;

namespace RALROVO.SoftPLC.DataAccess.Client
{
	/// <summary>
	/// Zaznamenava komunikacne sposoby, ktore su dostupne z IDevice rozhrania.
    /// Je použiteľný len pre vzdialený prístup na server.
	/// </summary>
	public class DeviceAccess : ISoftPLCDevice
    {
		/// <summary>
		/// TCP-Socket pre vzdialeny pristup, cez ktory sa cele vyhodnocovanie sprostredkuva.
		/// </summary>
        SocketClient m_socket_client;

        /// <summary>
        /// Obsahuje komunikacne sposoby pre konfiguraciu runtimu.
        /// </summary>
        ConfigurationDeviceAccess m_configuration_device_access;

        /// <summary>
        /// Obsahuje komunikacne sposoby pre prístup k aktuálnym dátam v runtime-e.
        /// </summary>
        DataStorageDeviceAccess m_data_storage_device_access;

		/// <summary>
		/// Obsahuje komunikacne sposoby pre pristup k statistickym udajom daneho runtimu.
		/// </summary>
        StatisticsDeviceAccess m_statistics_device_access;

        /// <summary>
		/// Konstruktor triedy inicializuje jeho vnutorne premenne a zalohuje TCP socket pre neskorsi pristup do vypoctu.
        /// To je posielany ako parameter v inicializacii.
		/// </summary>
		/// <param name="socket_client">Klienstky socket pre vzdialeny pristup.</param>
        public DeviceAccess(SocketClient socket_client)
        {
			// All three accessors share this one socket client.
			m_socket_client = socket_client;
            m_configuration_device_access = new ConfigurationDeviceAccess(m_socket_client);
            m_data_storage_device_access = new DataStorageDeviceAccess(m_socket_client);
			m_statistics_device_access = new StatisticsDeviceAccess(m_socket_client);
		}
		
        /// <summary>
        /// Ulozi premenne, ktore sa nepodarilo nastavit, na neskorsie odoslanie.
        /// </summary>
        /// <param name="varImages">Množina premenných špecifikujúca variable image pre danú premennú (writeValue, bindingTable, ForceEnabled, ForceValue)</param>
        public void StoreUnsettableVariables(VariableImageList varImages)
        {
            // Goes to the same instance returned by SoftPLCDataStorage, so these values are
            // flushed before that accessor's next read or write.
            m_data_storage_device_access.StoreUnsettableVariables(varImages);
        }


        /// <summary>
        /// This method implements interface ISoftPLCDevice. It's a communication section, which
        /// own access to the configuration.
        /// </summary>
        public ISoftPLCDeviceConfiguration SoftPLCDeviceConfiguration
        {
            get { return m_configuration_device_access; }
        }
        
        /// <summary>
        /// Zaznamenava komunikacne sposoby, ktore su dostupne z ISoftPLCDataStorage rozhrania.
        /// </summary>
        public ISoftPLCDataStorage SoftPLCDataStorage
        {
            // Always the same instance, so stored values persist across calls.
            get { return m_data_storage_device_access; }
        }
        /// <summary>
        /// Zaznamenava komunikacne sposoby, ktore su dostupne z ISoftPLCStatistics rozhrania.
        /// </summary>
        public ISoftPLCStatistics SoftPLCStatistics
        {
            get { return m_statistics_device_access; }
        }
    }
}
