/*
 * Wraps System.Diagnostics.Stopwatch so that each Start measures from zero. ElapsedSeconds reports
 * the time since the last Start in fractional seconds, frozen once Stop is called.
 */
namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Stopwatch
{
    public class Stopwatch
    {
        private System.Diagnostics.Stopwatch m_stop_watch;

        public Stopwatch()
        {
            m_stop_watch = new System.Diagnostics.Stopwatch();
        }

        public void Start()
        {
            // Stopping and resetting first makes a repeated Start discard earlier time rather than
            // add to it.
            m_stop_watch.Stop();
            m_stop_watch.Reset();
            m_stop_watch.Start();
        }

        public void Stop()
        {
            m_stop_watch.Stop();
        }

        public double ElapsedSeconds
        {
            get
            {
                return m_stop_watch.Elapsed.TotalSeconds;
            }
        }
    }
}
