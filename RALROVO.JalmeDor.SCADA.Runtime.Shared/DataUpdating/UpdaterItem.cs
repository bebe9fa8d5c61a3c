/*
 * Per-variable polling state: the communication variable, a penalty base with its expiration time,
 * and a refresh priority. Items start with no penalty and an expiration of DateTime.MinValue,
 * which is already in the past. SetPenalties records new values and can mark the input as a
 * communication error, and ResetPenalties clears them.
 */
using System;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.DataUpdating
{
	/// <summary>
	/// Summary description for UpdaterItem.
	/// </summary>
	public class UpdaterItem
	{
		private CommunicationVariable m_variable;
		private TimeSpan m_penalty_base;
		private DateTime m_penalty_expiration;
		private int m_PriorityRefresh;

		public int PriorityRefresh { get { return m_PriorityRefresh; } set { m_PriorityRefresh = value; } }
		

		/// <summary>
		/// Public, mutable statics shared by every item.
		/// </summary>
		public static TimeSpan MAX_PENALTY = TimeSpan.FromSeconds(60);
		public static TimeSpan MIN_PENALTY = TimeSpan.FromSeconds(1);
		public static readonly TimeSpan NO_PENALTY = TimeSpan.FromTicks(0);

		public static double PENALTY_GROWTH_RATE = 1.5;

		public UpdaterItem(CommunicationVariable comm_variable)
		{
			m_variable = comm_variable;

			m_penalty_base = NO_PENALTY;
			m_penalty_expiration = DateTime.MinValue;

			m_PriorityRefresh = 0;
		}
		
		public CommunicationVariable CommVariable
		{
			get
			{
				return m_variable;
			}
		}

		public TimeSpan PenaltyBase
		{
			get
			{
				return m_penalty_base;
			}
		}

		public DateTime PenaltyRestart
		{
			get
			{
				return m_penalty_expiration;
			}
		}

		public void ResetPenalties() 
		{
			m_penalty_base = NO_PENALTY;
			m_penalty_expiration = DateTime.MinValue;
		}

		public void SetPenalties(TimeSpan penalty_base, DateTime penalty_expiration, bool set_comm_error)
		{
			m_penalty_base = penalty_base;
			m_penalty_expiration = penalty_expiration;

			if (set_comm_error)
			{
				if (m_variable != null)
				{
					// The attributes come back as a struct copy, so the quality change takes
					// effect only when written back; the timestamp is kept.
					RuntimeValueAttributes value_data = m_variable.GetValueData(ValueSelection.Input);
					value_data.Quality = ValueQuality.Bad | ValueQuality.CommError;
					m_variable.SetValueData(ValueSelection.Input, value_data);
				}
			}
		}
	}
}
