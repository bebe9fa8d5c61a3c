namespace RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain {
	/// <summary>
	/// Handler signature taking only the event arguments, with no sender.
	/// </summary>
	public delegate void ProcessDataEventHandler(ProcessDataEventArgs e);

}

namespace RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain {
	/// <summary>
	/// The data that one link of the chain passes on to the next.
	/// </summary>
	public class ProcessDataEventArgs : System.EventArgs {
		private ObtainedData m_ObtainedData;

		public ObtainedData ObtainedData {
			get { return m_ObtainedData; }
		}

		public ProcessDataEventArgs(ObtainedData obtainedData) {
			m_ObtainedData = obtainedData;
		}
	}
}
