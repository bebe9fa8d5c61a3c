// Stand-in for the history providers' storage: one plain text file per data point (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using RALROVO.Graphs.JalmeDorDataProvider.Temp;

namespace RALROVO.Graphs.JalmeDorDataProvider.HistoryFiles
{
	/// <summary>
	/// Reads the values of data points from a station folder. Each point has the file
	/// "RCADDR.csv" there, one value a line: "UTC time;value", the time in ISO 8601
	/// (2025-03-10T12:00:00Z), an analog value as an invariant number, a digital value as its
	/// state text.
	/// </summary>
	internal static class HistoryFile
	{
		/// <summary>
		/// The values of each point from its file in the station folder, from and to included. A
		/// point without a file gets an empty history.
		/// </summary>
		/// <returns>the histories, or null when cancelled</returns>
		public static ResultClass Read(Func<DataPointInfo, string> stationFolder, List<DataPointInfo> dataPoints, DateTime fromUtc, DateTime toUtc, Func<bool> cancelled)
		{
			ResultClass result = new ResultClass();
			foreach (DataPointInfo dataPoint in dataPoints)
			{
				IDictionary history = (dataPoint.HistoryValueType == HistoryValueType.Analog) ? new VariableHistory<double>() : (IDictionary)new VariableHistory<string>();
				string file = Path.Combine(stationFolder(dataPoint), dataPoint.RcAddr + ".csv");
				if (File.Exists(file))
				{
					foreach (string line in File.ReadLines(file))
					{
						if (cancelled())
						{
							return null;
						}
						int separator = line.IndexOf(';');
						if (separator < 0)
						{
							continue;
						}
						DateTime time = DateTime.Parse(line.Substring(0, separator), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
						string value = line.Substring(separator + 1).Trim();
						if (time >= fromUtc && time <= toUtc)
						{
							history[time] = (dataPoint.HistoryValueType == HistoryValueType.Analog) ? double.Parse(value, CultureInfo.InvariantCulture) : (object)value;
						}
					}
				}
				result[dataPoint.Id] = history;
			}
			return result;
		}
	}
}
