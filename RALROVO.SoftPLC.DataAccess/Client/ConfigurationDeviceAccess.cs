/*
 * Gives a client access to a runtime device's configuration over one shared SocketClient. Each
 * member builds a request object, sends it, and casts the reply to the result type it expects;
 * most members return a default value when the reply is null or of another type. Login takes one
 * of two paths. The simplified path sends the name and password in a single request. Every other
 * algorithm uses a two-phase challenge-response exchange. The synchronous and asynchronous login
 * methods follow the same steps.
 */
using System;
using System.Threading.Tasks;
using RALROVO.SoftPLC.DataAccess.Server;

namespace RALROVO.SoftPLC.DataAccess.Client
{
	/// <summary>
	/// Zaznamenava komunikacne sposoby, ktore su dostupne z IDevice_Configuration rozhrania.
	/// Realizuje priamy pristup ku kodom programu a ku konfiguracii runtimu.
	/// </summary>
	public class ConfigurationDeviceAccess : ISoftPLCDeviceConfiguration
    {
		/// <summary>
		/// Uchovava TCP socket umoznujuci prenost a prijem dat cez siet.
		/// </summary>
        SocketClient m_socket_client;

        /// <summary>
        /// Konstruktor triedy inicializuje aj TCP-socket.
        /// </summary>
        /// <param name="socket_client"></param>
        public ConfigurationDeviceAccess(SocketClient socket_client)
        {
            // Every member dereferences this client without a check, so it must be non-null. It is
            // shared by all calls made through this instance.
            m_socket_client = socket_client;
        }
        
        private LoginResult NormalLogin(LoginAlgorithm login_algorithm, string name, string password)
        {
            // The same request object is sent twice. The first send asks for the challenge bytes.
            // The second is sent after Phase is set to 1 and Response is filled in.
            LoginRequest login_req = new LoginRequest(null, login_algorithm);
            ByteArrayResult byte_result = m_socket_client.SendObject(login_req, false) as ByteArrayResult;
            if (byte_result != null)
            {
                login_req.Phase = 1;
                // The response is computed with SHA1 from the name, the password and the challenge
                // bytes taken from the first reply.
                login_req.Response = RALROVO.SoftPLC.DataAccess.Authentication.GenerateResponse(name, password, byte_result.Value, AuthenticationType.SHA1);
                LoginResult login_result = m_socket_client.SendObject(login_req, false) as LoginResult;
                if (login_result != null)
                {
                    return login_result;
                }
            }
            // A reply of an unexpected type in either phase gives a failed LoginResult instead of
            // an exception.
            return new LoginResult(false, RemoteVersion.DontCareRemoteVersion);
        }

        /// <summary>
        /// Startuje pripojenie na server v runtimu.
        /// </summary>
        private async Task<LoginResult> NormalLoginAsync(LoginAlgorithm login_algorithm, string name, string password)
        {
            LoginRequest login_req = new LoginRequest(null, login_algorithm);
            // Same two-phase sequence as NormalLogin, with the sends awaited.
            ByteArrayResult byte_result = await m_socket_client.SendObjectAsync(login_req, false) as ByteArrayResult;
            if (byte_result != null)
            {
                login_req.Phase = 1;
                login_req.Response = RALROVO.SoftPLC.DataAccess.Authentication.GenerateResponse(name, password, byte_result.Value, AuthenticationType.SHA1);
                LoginResult login_result = await m_socket_client.SendObjectAsync(login_req, false) as LoginResult;
                if (login_result != null)
                {
                    return login_result;
                }
            }
            return new LoginResult(false, RemoteVersion.DontCareRemoteVersion);
        }

        private LoginResult SimplifiedLogin(string name, string password)
        {
            // The name and password travel in one request, so there is no challenge round-trip.
            SimplifiedLoginRequest slr = new SimplifiedLoginRequest(null, name, password);
            LoginResult login_result = m_socket_client.SendObject(slr, false) as LoginResult;
            if (login_result != null)
            {
                return login_result;
            }
            // A failed result is returned when the reply is not a LoginResult.
            return new LoginResult(false, RemoteVersion.DontCareRemoteVersion);
        }

        /// <summary>
        /// Startuje pripojenie na server v runtimu.
        /// </summary>
        private async Task<LoginResult> SimplifiedLoginAsync(string name, string password)
        {
            SimplifiedLoginRequest slr = new SimplifiedLoginRequest(null, name, password);
            LoginResult login_result = await m_socket_client.SendObjectAsync(slr, false) as LoginResult;
            if (login_result != null)
            {
                return login_result;
            }
            return new LoginResult(false, RemoteVersion.DontCareRemoteVersion);
        }

        public LoginResult Login(LoginAlgorithm login_algorithm, string name, string password)
        {
            // Only LoginAlgorithm.Simplified takes the single-request path. Every other algorithm
            // value goes through the two-phase exchange, which passes the algorithm on in its
            // request.
            if (login_algorithm == LoginAlgorithm.Simplified)
            {
                return SimplifiedLogin(name, password);
            }
            return NormalLogin(login_algorithm, name, password);
        }

        public async Task<LoginResult> LoginAsync(LoginAlgorithm login_algorithm, string name, string password)
        {
            // Same dispatch as Login, with both branches awaited.
            if (login_algorithm == LoginAlgorithm.Simplified)
            {
                return await SimplifiedLoginAsync(name, password);
            }
            return await NormalLoginAsync(login_algorithm, name, password);
        }


        /// <summary>
        /// This overload takes a precomputed response and challenge. Through the interface it
        /// always reports failure and sends nothing over the socket.
        /// </summary>
        LoginResult ISoftPLCDeviceConfiguration.Login(LoginAlgorithm login_algorithm, byte[] response, byte[] challenge)
        {
            return new LoginResult(false, RemoteVersion.DontCareRemoteVersion);
        }

        /// <summary>
        /// Informacie o licencovani daneho runtimu.
        /// </summary>
        public LicenseInfo LicensingInfo
        {
            get
            {
                // The request carries the version reported by the socket client for the current
                // connection.
                GetLicenseInfoRequest request = new GetLicenseInfoRequest(m_socket_client.ConnectedVersion);
                LicenseInfoResult result = m_socket_client.SendObject(request, false) as LicenseInfoResult;
                if (result != null)
                {
                    return result.Value;
                }
                // On a missing or mismatched reply an empty LicenseInfo is returned, so callers
                // get no error signal.
                return new LicenseInfo();
            }
        }

        

        /// <summary>
        /// Umoznuje pracovat s hodinami platformy v runtime.
        /// </summary>
        public DateTime RTC
        {
            get
            {
                // GetTime carries no time value, so DateTime.MinValue fills the slot. MinValue is
                // also what the getter returns when the reply fails.
                RTCRequest request = new RTCRequest(RTCCommand.GetTime, DateTime.MinValue, m_socket_client.ConnectedVersion);
                DateTimeResult dt_result = m_socket_client.SendObject(request, false) as DateTimeResult;
                if (dt_result != null)
                {
                    return dt_result.Value;
                }
                return DateTime.MinValue;
            }
            set
            {
                // The setter passes true to SendObject and ignores the return value, so the caller
                // gets no confirmation that the clock was set.
                RTCRequest request = new RTCRequest(RTCCommand.SetTime, value, m_socket_client.ConnectedVersion);
                m_socket_client.SendObject(request, true);
            }
        }

        /// <summary>
        /// Vrati vlastnosti projektu v runtime.
        /// </summary>
        public ProjectProperties Properties
        {
            get
            {
                // The request is built with only a null argument, and the value comes back through
                // the cast below.
                ProjectPropertiesRequest request = new ProjectPropertiesRequest(null);
                ProjectPropertiesResult result = m_socket_client.SendObject(request, false) as ProjectPropertiesResult;
                if (result != null)
                {
                    return result.Value;
                }
                // A default ProjectProperties is returned on failure.
                return new ProjectProperties();
            }
        }

		/// <summary>
		/// Volanim tejto metody sa da spustit chod runtimu.
		/// </summary>
        /// <param name="load_settings_from_disk">ak je true, nastavenia sa nacitaju z disku/flashu, inak sa pouziju prave tie, 
        /// ktore su v pamati.</param>
        /// <param name="run_mode">Tento parameter rozhoduje o tom, v akom rezime sa runtime spusti pri volani Run metody.</param>
        public RunStartError[] Run(bool load_settings_from_disk, DeviceRunMode run_mode)
        {
            ProgramRunRequest request = new ProgramRunRequest(null, load_settings_from_disk, run_mode);
            RunStartErrorResult result = m_socket_client.SendObject(request, false) as RunStartErrorResult;
            return result.Errors;
        }

        /// <summary>
        /// Metoda ukonci beh cyklov runtimu.
        /// </summary>
        public void Stop(SoftPLCEngineStoppedDelegate device_stopped, bool save_data)
        {
            // The device must confirm the stop with a BoolResult of true. Only then is the
            // callback invoked with this instance as its argument. Any other reply returns
            // silently.
            ProgramStopRequest stop_req = new ProgramStopRequest(null);
            BoolResult bool_result = m_socket_client.SendObject(stop_req, false) as BoolResult;
            if (bool_result != null && bool_result.Value && device_stopped != null)
            {
                device_stopped(this);
            }
        }

        /// <summary>
        /// Vrati informaciu o aktualnom stave runtimu.
        /// </summary>
        public DeviceRunMode RunMode
        {
            get
            {
                RunModeRequest request = new RunModeRequest(null);
                // The device reports its mode as a raw integer.
                Int32Result result = m_socket_client.SendObject(request, false) as Int32Result;
                if (result != null)
                {
                    // The integer is cast straight to the enum with no range check. A value that
                    // has no named member passes through as a bare numeric enum value.
                    return (DeviceRunMode)result.Value;
                }
                // When the reply fails, the device is reported as Stopped.
                return DeviceRunMode.Stopped;
            }
        }

		/// <summary>
		/// Volanie tejto metody sposobi vykonanie prikazov pre file manager vyhodnotora.
		/// </summary>
        public FileManagerCommandResult ExecuteFileManagerCommand(FileManagerCommand command, CancelFileTransferDelegate cancel_file_transfer)
        {
            // Only the cancel delegate and the command are filled in; the other arguments are
            // null.
            FileManagerCommandRequest request = new FileManagerCommandRequest(null, null, cancel_file_transfer, null, command);
            FileManagerCommandResponse response = m_socket_client.SendObject(request, false) as FileManagerCommandResponse;
            if (response != null) 
            {
                return response.Value;
            }
            // A failed reply yields a result whose command type is None.
            return new FileManagerCommandResult(FileManagerCommandType.None);
        }

        public void SetHwPriorityUpdate(Guid[] variableGuids, TimeSpan priorityUpdatePeriod)
        {
            // The request carries the variable GUIDs and the update period. Like the RTC setter,
            // it passes true and does not inspect any reply.
            HwPriorityUpdateRequest request = new HwPriorityUpdateRequest(null, variableGuids, priorityUpdatePeriod);
            m_socket_client.SendObject(request, true);
        }
    }
}
