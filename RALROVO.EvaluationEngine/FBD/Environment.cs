using System;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;

namespace RALROVO.EvaluationEngine.FBD
{
	/// <summary>
	/// Shared evaluation clock, generation counter and save-request channel for one evaluation run.
	/// </summary>
	public class Environment
	{
		#region SaveRequest Event stuff

		public event SetSaveRequestDelegate OnSaveRequest;

		#endregion

		#region Instance variables

		private TimeTransformations m_time_transformations;
		private uint m_current_generation;
		private double m_last_simulation_time;
		private double m_current_simulation_time;
		private double m_simulation_delta_t;
		private DateTime m_current_utc_time;

		#endregion

		#region Properties

		/// <summary>
		/// Return the Time Transformations for the system
		/// </summary>
		public TimeTransformations TimeTransformations
		{
			get {return m_time_transformations;}
		}

		/// <summary>
		/// Provide access to current generation for environment
		/// </summary>
		public uint CurrentGeneration
		{
			get {return m_current_generation;}
			set {m_current_generation = value;}
		}

		/// <summary>
		/// Returns the time of the last simulation step
		/// </summary>
		public double LastSimulationStepTime
		{
			get {return m_last_simulation_time;}
		}

		/// <summary>
		/// Update the time
		/// </summary>
		public void UpdateSimulationTime(double newTime)
		{
			// Calculate the actual delta time
			m_simulation_delta_t = newTime - m_last_simulation_time; 
			// Steps under 1e-8 or over 100 (including backwards jumps) are replaced by a fixed 0.1
			// step: from 5.0, a new time of 3.0 gives 5.1, not 3.0.
			if (m_simulation_delta_t < 0.00000001 || m_simulation_delta_t > 100.0)
			{
				m_simulation_delta_t = 0.1;
				m_current_simulation_time += m_simulation_delta_t;
			}
			else
				m_current_simulation_time = newTime;

			// The last time tracks the adjusted clock, not newTime, so the next delta is measured
			// from the clamped time.
			m_last_simulation_time = m_current_simulation_time;
		}

		/// <summary>
		/// Returns the current time of evaluation
		/// </summary>
		public double CurrentSimulationTime
		{
			get {return m_current_simulation_time;}
		}

		/// <summary>
		/// Get the difference in time between the current time and the previous time
		/// </summary>
		public double SimulationDeltaT
		{
			get {return m_simulation_delta_t;}
		}

		/// <summary>
		/// Gets/sets the Utc Time of the system
		/// </summary>
		public DateTime CurrentUtcTime
		{
			get {return m_current_utc_time;}
			set {m_current_utc_time = value;}
		}


		#endregion Properties

		public Environment(
			TimeTransformations time_transformations, 
			uint generation,
			double current_simulation_time,
			SetSaveRequestDelegate save_request
			)
		{
			m_time_transformations = time_transformations;
			// Without transformations a default covering MIN_YEAR to MAX_YEAR is used.
			if (m_time_transformations == null)
				m_time_transformations = TimeTransformations.CreateDefaultTransformation(TimeTransformations.MIN_YEAR, TimeTransformations.MAX_YEAR);

			m_current_generation = generation;
			// The last time starts at 0, so the first update yields a delta equal to the new time
			// and is clamped if that exceeds 100.
			m_last_simulation_time = 0.0;
			m_current_simulation_time = current_simulation_time;
			m_simulation_delta_t = 0.0;
			m_current_utc_time = DateTime.UtcNow;

			OnSaveRequest += save_request;
		}

		/// <summary>
		/// Forwards the requested delay to subscribers; nothing happens when none are attached.
		/// </summary>
		public void SetSaveRequest(TimeSpan save_delay)
		{
			if (OnSaveRequest != null)
				OnSaveRequest(save_delay);
		}
	}
}
