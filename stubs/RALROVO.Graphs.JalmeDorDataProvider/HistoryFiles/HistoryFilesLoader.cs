// Stand-in for the SCADA system's history files loader. It reads the plain files of HistoryFile
// from the station folder it is initialised with.
using System;
using System.Collections.Generic;
using System.IO;
using RALROVO.Graphs.JalmeDorDataProvider.Temp;

namespace RALROVO.Graphs.JalmeDorDataProvider.HistoryFiles
{
	/// <summary>
	/// Loads the logged values of data points from the history files of one station.
	/// </summary>
	public class HistoryFilesLoader
	{
		private string m_StationPath;
		private volatile bool m_Cancelled;

		/// <summary>
		/// Opens the station's folder.
		/// </summary>
		/// <exception cref="DirectoryNotFoundException">the folder does not exist</exception>
		public void Initialize(string stationPath, string station)
		{
			if (!Directory.Exists(stationPath))
			{
				throw new DirectoryNotFoundException("No history folder for station " + station + ": " + stationPath);
			}
			m_StationPath = stationPath;
		}

		/// <summary>
		/// The values of the points between the two UTC times, both included.
		/// </summary>
		/// <returns>the histories, or null when cancelled</returns>
		public ResultClass GetData(List<DataPointInfo> dataPoints, DateTime fromUtc, DateTime toUtc, RcHistoryType historyType)
		{
			return HistoryFile.Read(dataPoint => m_StationPath, dataPoints, fromUtc, toUtc, () => m_Cancelled);
		}

		/// <summary>
		/// Stops a GetData that is running.
		/// </summary>
		public void Cancel()
		{
			m_Cancelled = true;
		}
	}
}
