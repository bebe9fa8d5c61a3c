/*
 * Kinds of data point: analog or digital, input or output, script-driven, or unknown.
 */
namespace RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel {
	public enum DataPointType {
		AnalogIn,
		AnalogOut,
		DigitalIn,
		DigitalOut,
		ScriptAnalog,
		ScriptDigital,
		Unknown
	}
}
