using System;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;

namespace RALROVO.EvaluationEngine.FBD
{
	public class Environment
	{
		public event SetSaveRequestDelegate OnSaveRequest;

		#region data fields
		// time transformations of the model
		private TimeTransformations m_time_transformations;
		// current evaluation generation
		private uint m_current_generation;
		// previous simulation time, in case of two subsequent calls
		private double m_last_simulation_time;
		// current simulation time
		private double m_current_simulation_time;
		// simulation time step between last two runs
		private double m_simulation_delta_t;
		// current UTC time
		private DateTime m_current_utc_time;
		#endregion

		#region properties

		public TimeTransformations TimeTransformations
		{
			get{ return m_time_transformations; }
		}

		public uint CurrentGeneration
		{
			get{ return m_current_generation; }
			set{ m_current_generation = value; }
		}

		public double LastSimulationStepTime
		{
			get{ return m_last_simulation_time; }
		}

		/// <summary>
		/// Steps under 1E-8 (including backward jumps) or above 100 count as a fixed 0.1 step: from
		/// 50, newTime 500 gives 50.1, not 500.
		/// </summary>
		public void UpdateSimulationTime(double newTime)
		{
			//update last time
			m_simulation_delta_t = newTime - m_last_simulation_time;

			// this stabilizes simulation after time jumps
			if(m_simulation_delta_t<1E-8 || m_simulation_delta_t>100.0){
				m_simulation_delta_t = 0.1;
				m_current_simulation_time += m_simulation_delta_t;
			}
			else{
				m_current_simulation_time = newTime;
			}

			// Stores the smoothed time, not newTime, so the next delta is measured from the
			// adjusted clock.
			m_last_simulation_time = m_current_simulation_time;
		}

		public double CurrentSimulationTime
		{
			get{ return m_current_simulation_time; }
		}

		public double SimulationDeltaT
		{
			get{ return m_simulation_delta_t; }
		}

		public DateTime CurrentUtcTime
		{
			get{ return m_current_utc_time; }
			set{ m_current_utc_time = value; }
		}
		#endregion

		public Environment(TimeTransformations time_transformations, uint generation, double current_simulation_time,
			SetSaveRequestDelegate save_request)
		{
			m_time_transformations = time_transformations;
			// A null argument is replaced by a default transformation built for the range 2006 to
			// 2025.
			if(m_time_transformations==null){
				//check for null
				m_time_transformations = TimeTransformations.CreateDefaultTransformation(2006, 2025);
			}
			m_current_generation = generation;
			m_last_simulation_time = 0.0;
			m_current_simulation_time = current_simulation_time;
			m_simulation_delta_t = 0.0;
			m_current_utc_time = DateTime.UtcNow;
			// A null delegate adds no handler; SetSaveRequest then does nothing.
			OnSaveRequest += save_request;
		}

		/// <summary>
		/// Sets/updates save request (event to be called after defined time delay)
		/// <param name="save_delay"></param>
		/// </summary>
		public void SetSaveRequest(TimeSpan save_delay)
		{
			// Only forwards the delay to the handlers; any waiting is up to them.
			if(OnSaveRequest!=null){
				OnSaveRequest(save_delay);
			}
		}
	}
}
