/*
 * Numbers each message kind: requests count up from zero, primitive-valued results start at 5000,
 * and complex results start at 6000, leaving gaps so each group can grow without colliding.
 */
namespace RALROVO.SoftPLC.DataAccess.RemoteAccess
{
	public enum MessageType
	{
		/// <summary>
		/// Req_xxx
		/// </summary>
		Req_ListData					= 0,
		Req_RequestData					= 1,
		Req_SetValues					= 2,
		Req_SubscribeData				= 3,
		Req_CancelDataSubscription		= 4,
		Req_GetProjectProperties		= 5,
		Req_ProgramRun					= 6,
		Req_ProgramStop					= 7,
		Req_RunMode						= 8,
		Req_GetBasicDeviceStatistics	= 9,
		Req_FileManagerCommand			= 10,
		Req_Login						= 11,
		Req_Simplified_Login			= 12,
		Req_SetEverythingToAutomat		= 13,
		Req_RTCCommand					= 14,
		Req_GetLicenseInfo				= 15,
		Req_GetDescriptionsByNames		= 16,
		Req_SetHwPriorityUpdate			= 17,


        /// <summary>
		/// Res_xxx
		/// </summary>
		Res_Boolean						= 5000,
		Res_Int32						= 5001,
		Res_Double						= 5002,
		Res_String						= 5003,
		Res_DateTime					= 5004,
		Res_Guid						= 5005,
		Res_ByteArray					= 5006,
		Res_Login						= 5007,

		//--User complex data types
		Res_ListData					= 6000,
		Res_RequestData					= 6001,
		Res_SubscribedData				= 6002,
		Res_FileManagerCommand			= 6003,
		Res_ProjectProperties			= 6004,
		Res_BasicDeviceStatistics		= 6005,
		Res_RunStartErrors				= 6006,
		Res_LicenseInfo					= 6007,
	}
}
