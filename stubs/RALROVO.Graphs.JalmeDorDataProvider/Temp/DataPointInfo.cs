// Stand-in for the history providers' description of a data point to load.
using System;
using System.IO;

namespace RALROVO.Graphs.JalmeDorDataProvider.Temp
{
	/// <summary>
	/// A data point to load: its id, the station it belongs to, the folder of that station's
	/// domain, its RingCon address and the kind of its values.
	/// </summary>
	public class DataPointInfo
	{
		public DataPointInfo(Guid id, string station, string dirPath, string rcAddr, HistoryValueType historyValueType)
		{
			Id = id;
			Station = station;
			DirPath = dirPath;
			RcAddr = rcAddr;
			HistoryValueType = historyValueType;
		}

		/// <summary>
		/// A point of the real-time database. The stand-in finds its file by its RingCon address
		/// like any other point, so it does not keep the SoftPLC variable and runtime id.
		/// </summary>
		public DataPointInfo(Guid id, string station, string dirPath, string rcAddr, HistoryValueType historyValueType, Guid softPlcVariableGuid, string softPlcRtId)
			: this(id, station, dirPath, rcAddr, historyValueType)
		{
		}

		public Guid Id { get; private set; }
		public string Station { get; private set; }
		public string DirPath { get; private set; }
		public string RcAddr { get; private set; }
		public HistoryValueType HistoryValueType { get; private set; }

		/// <summary>
		/// The station's folder: the station's name under the domain folder.
		/// </summary>
		public string StationPath
		{
			get { return Path.Combine(DirPath, Station); }
		}
	}
}
