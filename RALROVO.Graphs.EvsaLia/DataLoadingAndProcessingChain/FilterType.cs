/*
 * Roles a link in the chain can take: source, filter or target.
 */
namespace RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain {
	public enum FilterType {
		DataSource,
		Filter,
		DataTarget
	}
}
