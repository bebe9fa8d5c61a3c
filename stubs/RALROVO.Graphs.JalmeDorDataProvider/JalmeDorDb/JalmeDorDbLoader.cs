// Stand-in for the SCADA system's history database client. No server: the database URI names a
// folder (a path or a file: URI) that holds one folder per station with the plain files of
// HistoryFile. User, password and timeout are not checked.
using System;
using System.Collections.Generic;
using System.IO;
using RALROVO.Graphs.JalmeDorDataProvider.HistoryFiles;
using RALROVO.Graphs.JalmeDorDataProvider.Temp;

namespace RALROVO.Graphs.JalmeDorDataProvider.JalmeDorDb
{
	/// <summary>
	/// Loads the logged values of data points from the history database.
	/// </summary>
	public class JalmeDorDbLoader
	{
		private string m_Folder;
		private volatile bool m_Cancelled;

		/// <summary>
		/// Connects to the database that the URI names.
		/// </summary>
		/// <returns>None, or ServerNotFound when the URI names no folder</returns>
		public ServerError Initialize(string uri, string user, string password, int timeout)
		{
			Uri fileUri;
			m_Folder = (Uri.TryCreate(uri, UriKind.Absolute, out fileUri) && fileUri.IsFile) ? fileUri.LocalPath : uri;
			return Directory.Exists(m_Folder) ? ServerError.None : ServerError.ServerNotFound;
		}

		/// <summary>
		/// The values of the points between the two UTC times, both included.
		/// </summary>
		/// <returns>the histories, or null when cancelled</returns>
		public ResultClass GetData(List<DataPointInfo> dataPoints, DateTime fromUtc, DateTime toUtc, RcHistoryType historyType)
		{
			return HistoryFile.Read(dataPoint => Path.Combine(m_Folder, dataPoint.Station), dataPoints, fromUtc, toUtc, () => m_Cancelled);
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
