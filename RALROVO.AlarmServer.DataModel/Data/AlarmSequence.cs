/*
 * Groups the successive alarm points of one alarm into a sequence that ends at a point in OK
 * state. Each Add stores the point and points it back at this sequence. It then recomputes the
 * first and last points by client change time, and these drive Name, FullName, RiseDateTime and
 * Id. The setters raise PropertyChanged, including for the derived date properties. Ordering is
 * delegated to the comparer held by the owning AlarmSequenceGrouping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace RALROVO.AlarmServer.DataModel.Data
{
	public class AlarmSequence : INotifyPropertyChanged, IComparable, IComparable<AlarmSequence>
	{
		private string m_Name;
		private string m_FullName;
		private AlarmPoint m_FirstAlarmPoint;
		private AlarmPoint m_LastAlarmPoint;
		private List<AlarmPoint> m_AlarmPointsHistory;
		private bool m_IsActive;

		private AlarmSequenceGrouping m_AlarmSequenceGrouping;

		public string Name 
		{ 
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
				this.RaisePropertyChanged("Name");
			}
		}
		public string FullName
		{ 
			get
			{
				return m_FullName;
			}
			set
			{
				m_FullName = value;
				this.RaisePropertyChanged("FullName");
			}
		}
		public AlarmPoint FirstAlarmPoint
		{
			get
			{
				return m_FirstAlarmPoint;
			}
			private set
			{
				m_FirstAlarmPoint = value;
				this.RaisePropertyChanged("FirstAlarmPoint");
				this.RaisePropertyChanged("RiseDateTime");
			}
		}
		public AlarmPoint LastAlarmPoint
		{
			get
			{
				return m_LastAlarmPoint;
			}
			private set
			{
				m_LastAlarmPoint = value;
				this.RaisePropertyChanged("LastAlarmPoint");
				this.RaisePropertyChanged("LastChangeDateTime");
			}
		}
		public DateTime RiseDateTime
		{
			get
			{
                // FirstAlarmPoint stays null until the first Add, so this property, Id and
                // ToString need at least one point.
                return this.FirstAlarmPoint.ClientChangeTime;
			}
		}
		public DateTime LastChangeDateTime
		{
			get
			{
                return this.LastAlarmPoint.ClientChangeTime;
			}
		}
		public IEnumerable<AlarmPoint> AlarmPointsHistory
		{
			get
			{
				return m_AlarmPointsHistory;
			}
		}
		public bool IsActive
		{
			get
			{
				return m_IsActive;
			}
			private set
			{
				m_IsActive = value;
                this.RaisePropertyChanged("IsActive");
			}
		}

		public AlarmSequenceGrouping AlarmSequenceGrouping
		{
			get
			{
				return m_AlarmSequenceGrouping;
			}
			private set
			{
				m_AlarmSequenceGrouping = value;
                this.RaisePropertyChanged("AlarmSequenceGrouping");
			}
		}

		/// <summary>
		/// AlarmSequenceGrouping uses this to match a rebuilt sequence to an existing one, so a
		/// sequence keeps its Id across rebuilds as long as its name and earliest point stay the
		/// same.
		/// </summary>
		public string Id
		{
			get
			{
				return this.Name + "#" + this.RiseDateTime.Ticks.ToString();
			}
		}

		public AlarmSequence(AlarmSequenceGrouping alarmSequenceGrouping)
		{
			AlarmSequenceGrouping = alarmSequenceGrouping;
			InitializeDefaultValues();
		}

		private void InitializeDefaultValues()
		{
			m_AlarmPointsHistory = new List<AlarmPoint>();
			m_IsActive = true;
		}

		public void Add(AlarmPoint alarmPoint)
		{
			m_AlarmPointsHistory.Add(alarmPoint);
			alarmPoint.AlarmSequence = this;
			UpdateProperties();
			CheckVisibility();
		}

		/// <summary>
		/// Empties only the history; the first and last points, the names and IsActive keep their
		/// values until the next Add recalculates them.
		/// </summary>
		public void ClearAlarmPoints()
		{
			m_AlarmPointsHistory.Clear();
		}

		private void UpdateProperties()
		{
			// OrderBy is stable, so points that share a ClientChangeTime keep their insertion
			// order; First and Last each evaluate the ordering again.
			IOrderedEnumerable<AlarmPoint> orderedList = m_AlarmPointsHistory.OrderBy(a => a.ClientChangeTime);
			if (m_AlarmPointsHistory.Count > 0)
			{
				this.FirstAlarmPoint = orderedList.First();
				this.LastAlarmPoint = orderedList.Last();
				this.Name = this.FirstAlarmPoint.Name;
				this.FullName = this.FirstAlarmPoint.Path + this.FirstAlarmPoint.Name;
			}
		}
		/// <summary>
		/// A sequence made of a single OK point is marked inactive; nothing in this class sets
		/// IsActive back to true.
		/// </summary>
		private void CheckVisibility()
		{
			if (m_AlarmPointsHistory.Count == 1 && m_AlarmPointsHistory[0].GenericState.IsOk)
			{
				IsActive = false;
			}
		}

		public override string ToString()
		{
            return this.Name + " - " + this.RiseDateTime.ToLocalTime().ToString();
		}

		#region INotifyPropertyChanged Members..

		public event PropertyChangedEventHandler PropertyChanged;
		private void RaisePropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion //-> INotifyPropertyChanged Members..

		#region IComparable..

		/// <summary>
		/// Any argument that is not an AlarmSequence, null included, compares as equal.
		/// </summary>
		public int CompareTo(Object obj)
		{
			if (obj is AlarmSequence)
			{
				return CompareTo(obj as AlarmSequence);
			}
			return 0;

		}

		/// <summary>
		/// Without a comparer on the grouping, every pair compares as equal and the sort order is
		/// left to the sorting algorithm.
		/// </summary>
		public int CompareTo(AlarmSequence other)
		{
			if (AlarmSequenceGrouping.AlarmSequenceComparer != null)
			{
				return AlarmSequenceGrouping.AlarmSequenceComparer.Compare(this, other);
			}
			return 0;
		}
		#endregion //-> IComparable..
	}
}
