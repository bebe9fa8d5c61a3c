/*
 * Stub plug-ins for the manager tests: a channel and a driver whose members do nothing or return
 * fixed values. Each class has a public static GUID field, which the tests pass to the managers,
 * and an instance property that returns that same field, so the static key and the instance's
 * reported type agree. Event accessors are empty, so handlers are dropped and no event is ever
 * raised. The driver accepts only the loop channel's type. UnkeyedDriver adds nothing to
 * DummyDriver and inherits all of its members.
 */
using System;
using System.Collections;
using System.Xml;

using RALROVO.JalmeDor.SCADA.Runtime.Shared.Channels;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.DataUpdating;

namespace RALROVO.Tests.Shared
{
	/// <summary>
	/// Channel plug-in keyed by its public static ChannelGUID field; it transfers nothing.
	/// </summary>
	public class LoopChannel : IDataUpdateChannel
	{
		/// <summary>
		/// The key the test passes to CreateChannelInstance; ChannelGuid below returns this same
		/// value.
		/// </summary>
		public static Guid ChannelGUID = new Guid("11111111-1111-1111-1111-111111111111");

		public IUpdateChannelOpenParameters OpenParameters { get; set; }
		public IUpdateChannelSetParameters ChannelParameters { get; set; }
		/// <summary>
		/// Each read builds a new empty table, so anything a caller adds to it is lost.
		/// </summary>
		public Hashtable ChannelDependentGuids { get { return new Hashtable(); } }
		public event ConnectDelegate OnConnect { add { } remove { } }
		public event DisconnectDelegate OnDisconnect { add { } remove { } }
		public event ErrorDelegate OnError { add { } remove { } }
		public event DataTransmittedDelegate OnDataTransmitted { add { } remove { } }
		public void LaunchDataTransmissionEvent(TransmittedDataDescription dataDescription) { }
		public HostType Host { get; set; }
		/// <summary>
		/// Open and Close do no I/O; they only flip Opened.
		/// </summary>
		public void Open() { Opened = true; }
		public void Close() { Opened = false; }
		public Guid InstanceGUID { get; set; }
		public string Name { get; set; }
		public string Description { get { return "Loop channel"; } }
		public Guid ChannelGuid { get { return ChannelGUID; } }
		public bool Opened { get; private set; }
		public void ClearInput() { }
		public void IoControl(int requestCode, int value) { }
		public void LoadFromXML(XmlReader channel_params_reader) { }
		public void SaveToXML(XmlWriter writer) { }
		public bool PortMonitorActive { get; set; }
	}

	/// <summary>
	/// Driver plug-in keyed by its public static DriverGUID field; it updates nothing.
	/// </summary>
	public class DummyDriver : IDataUpdatingDriver
	{
		/// <summary>
		/// The key the test passes to CreateDriverInstance; DriverGuid returns it.
		/// </summary>
		public static Guid DriverGUID = new Guid("22222222-2222-2222-2222-222222222222");

		public Guid DriverGuid { get { return DriverGUID; } }
		public string DriverDescription { get { return "Dummy driver"; } }
		/// <summary>
		/// True only for LoopChannel's GUID; any other channel type is refused.
		/// </summary>
		public bool SupportsChannel(Guid channel_type_guid) { return channel_type_guid == LoopChannel.ChannelGUID; }
		public IDataUpdateChannel AssociatedChannel { get; set; }
		public IDriverParameters DriverParameters { get; set; }
		public event CommunicationErrorDelegate OnCommunicationError { add { } remove { } }
		public void InitDriver(IDriverInitializationData init_data) { }
		public void StopDriver() { }
		public void RegisterData(UpdaterItemsList items_list) { }
		/// <summary>
		/// Returns an empty array, never null, so callers can loop over the result without a check.
		/// </summary>
		public UpdaterItem[] GetRelatedItems(UpdaterItem item, ItemRelation relation) { return new UpdaterItem[0]; }
		/// <summary>
		/// The out parameter must be assigned before returning, so it is set to null.
		/// </summary>
		public void SpecialFunction(ISpecialFunctionInParameters in_params, out ISpecialFunctionOutParameters out_params) { out_params = null; }
		public void CreateCommunicationParameters(CommunicationVariable variable) { }
		public void LoadCommunicationParametersFromXML(CommunicationVariable variable, XmlReader comm_params_reader) { }
		public void LoadFromXML(XmlReader reader) { }
		public void SaveToXML(XmlWriter writer) { }
	}

	/// <summary>
	/// A driver without a DriverGUID field of its own, which the drivers manager skips.
	/// </summary>
	public class UnkeyedDriver : DummyDriver
	{
	}
}
