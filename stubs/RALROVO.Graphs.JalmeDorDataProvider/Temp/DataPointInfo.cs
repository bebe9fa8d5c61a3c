// Stand-in for the history providers' description of a data point to load.
using System;
using System.IO;

namespace RALROVO.Graphs.JalmeDorDataProvider.Temp
{
	/// <summary>
	/// A data point to load: its id, the station it belongs to, the folder of that station's
	/// domain, its RingCon address and the kind of its values. Points of the real-time database
	/// also carry their SoftPLC variable and runtime id.
	/// </summary>
	public class DataPointInfo
	{
		public DataPointInfo(Guid id, string station, string dirPath, string rcAddr, HistoryValueType historyValueType)
			: this(id, station, dirPath, rcAddr, historyValueType, Guid.Empty, string.Empty)
		{
		}

		public DataPointInfo(Guid id, string station, string dirPath, string rcAddr, HistoryValueType historyValueType, Guid softPlcVariableGuid, string softPlcRtId)
		{
			Id = id;
			Station = station;
			DirPath = dirPath;
			RcAddr = rcAddr;
			HistoryValueType = historyValueType;
			SoftPlcVariableGuid = softPlcVariableGuid;
			SoftPlcRtId = softPlcRtId;
		}

		public Guid Id { get; private set; }
		public string Station { get; private set; }
		public string DirPath { get; private set; }
		public string RcAddr { get; private set; }
		public HistoryValueType HistoryValueType { get; private set; }
		public Guid SoftPlcVariableGuid { get; private set; }
		public string SoftPlcRtId { get; private set; }

		/// <summary>
		/// The station's folder: the station's name under the domain folder.
		/// </summary>
		public string StationPath
		{
			get { return Path.Combine(DirPath, Station); }
		}
	}
}
