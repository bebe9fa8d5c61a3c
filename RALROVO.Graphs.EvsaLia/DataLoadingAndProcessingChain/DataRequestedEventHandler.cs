/*
 * Delegate type for handlers that receive a DataRequestedEventArgs argument.
 */
namespace RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain {
	public delegate void DataRequestedEventHandler(DataRequestedEventArgs e);

}
