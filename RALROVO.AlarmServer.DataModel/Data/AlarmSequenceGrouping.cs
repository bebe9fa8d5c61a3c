/*
 * Splits the history of each alarm point into AlarmSequence objects. Points are kept per alarm
 * point Id in a keyed list that ignores records it has already seen, and each new record rebuilds
 * that Id's sequences from the full history ordered by client change time. A sequence closes at
 * each point whose GenericState is OK. Rebuilt sequences are matched to the existing ones by Id,
 * so existing objects are refilled in place rather than replaced. The optional comparer is read by
 * AlarmSequence.CompareTo.
 */
using System.Collections.Generic;
using System.Linq;

using RALROVO.DataModel.Collections;

namespace RALROVO.AlarmServer.DataModel.Data
{
	public class AlarmSequenceGrouping
	{
		#region Private Members

		private Dictionary<string, ListWithDictionary<string, AlarmPoint>> m_AlarmPointsHistoryDictionary;
		private Dictionary<string, List<AlarmSequence>> m_AlarmSequencesDictionary;

		private IComparer<AlarmSequence> m_AlarmSequenceComparer;
		#endregion //-> Private Members

		#region Public Properties

		public Dictionary<string, ListWithDictionary<string, AlarmPoint>> AlarmPointsHistoryDictionary
		{
			get
			{
				return m_AlarmPointsHistoryDictionary;
			}
			private set
			{
				m_AlarmPointsHistoryDictionary = value;
			}
		}
		public Dictionary<string, List<AlarmSequence>> AlarmSequencesDictionary
		{
			get
			{
				return m_AlarmSequencesDictionary;
			}
			private set
			{
				m_AlarmSequencesDictionary = value;
			}
		}

		public IComparer<AlarmSequence> AlarmSequenceComparer
		{
			get
			{
				return m_AlarmSequenceComparer;
			}
			set
			{
				m_AlarmSequenceComparer = value;
			}
		}

		#endregion //-> Public Properties

		#region Public Methods

		public AlarmSequenceGrouping()
		{
			Initialize();
		}
		
		private void Initialize()
		{
			AlarmPointsHistoryDictionary = new Dictionary<string, ListWithDictionary<string, AlarmPoint>>();
			AlarmSequencesDictionary = new Dictionary<string, List<AlarmSequence>>();
		}

		/// <summary>
		/// A duplicate record, judged by RecordUniqueId, changes nothing and triggers no rebuild.
		/// </summary>
		public void TryAddAlarmPoint(AlarmPoint alarmPoint)
		{
			ListWithDictionary<string, AlarmPoint> alarmPointList = null;
			if (AlarmPointsHistoryDictionary.ContainsKey(alarmPoint.Id))
			{
                alarmPointList = AlarmPointsHistoryDictionary[alarmPoint.Id];
			}
			else
			{
				alarmPointList = new ListWithDictionary<string, AlarmPoint>();
				AlarmPointsHistoryDictionary.Add(alarmPoint.Id, alarmPointList);
			}
			if(!alarmPointList.ContainsKey(alarmPoint.RecordUniqueId))
			{
				alarmPointList.Add(alarmPoint.RecordUniqueId, alarmPoint);
				GenerateHistorySequences(alarmPoint.Id);
			}
		}

		private void GenerateHistorySequences(string alarmPointId)
		{
			if (!AlarmPointsHistoryDictionary.ContainsKey(alarmPointId))
			{
				return;
			}
			ListWithDictionary<string, AlarmPoint> alarmPointList = AlarmPointsHistoryDictionary[alarmPointId];
			List<AlarmSequence> alarmSequences = null;
			if (AlarmSequencesDictionary.ContainsKey(alarmPointId))
			{
				alarmSequences = AlarmSequencesDictionary[alarmPointId];
			}
			else
			{
				alarmSequences = new List<AlarmSequence>();
				AlarmSequencesDictionary.Add(alarmPointId, alarmSequences);
			}
			IOrderedEnumerable<AlarmPoint> orderedList = alarmPointList.OrderBy(a => a.ClientChangeTime);
			List<AlarmSequence> list = new List<AlarmSequence>();

			AlarmSequence alarmSequence = null;
			bool createNewAlarmSequence = true;
			// Example: the states alarm, alarm, OK, alarm give two sequences, one with the first
			// three points and one with the last point alone, which is still open.
			foreach(AlarmPoint alarmPoint in orderedList)
			{
				if (createNewAlarmSequence)
				{
					alarmSequence = new AlarmSequence(this);
					list.Add(alarmSequence);
					createNewAlarmSequence = false;
				}               

				// Add points each alarm point at this temporary sequence; when points are copied
				// into a reused sequence below, they are pointed at that sequence instead.
				alarmSequence.Add(alarmPoint);

				if (alarmPoint.GenericState.IsOk)
				{
					createNewAlarmSequence = true;
				}
			}
			Dictionary<string, AlarmSequence> existingAlarmSequencesDic = new Dictionary<string, AlarmSequence>();
			foreach (AlarmSequence alarmSequenceItem in alarmSequences)
			{
				existingAlarmSequencesDic.Add(alarmSequenceItem.Id, alarmSequenceItem);
			}

			List<AlarmSequence> updatedAlarmSequences = new List<AlarmSequence>();
			// Matched sequences are cleared and refilled with the new points. Existing sequences
			// whose Id no longer appears are dropped, for instance when a late record moves a
			// sequence's earliest point and so its rise time.
			foreach(AlarmSequence alarmSequenceItem in list)
			{
				if(existingAlarmSequencesDic.ContainsKey(alarmSequenceItem.Id))
				{
					AlarmSequence oldAlarmSequence = existingAlarmSequencesDic[alarmSequenceItem.Id];
					oldAlarmSequence.ClearAlarmPoints();
					foreach (AlarmPoint alarmPointItem in alarmSequenceItem.AlarmPointsHistory)
					{
						oldAlarmSequence.Add(alarmPointItem);
					}
					updatedAlarmSequences.Add(oldAlarmSequence);
				}
				else
				{
					updatedAlarmSequences.Add(alarmSequenceItem);
				}
			}

			// The list object stored in AlarmSequencesDictionary is kept and only its contents are
			// replaced, so any reference to it held elsewhere sees the new sequences.
			alarmSequences.Clear();
			alarmSequences.AddRange(updatedAlarmSequences);
		}

		#endregion //-> Public Methods
	}
}
