/*
 * Contract that turns a native time range into a byte array.
 */
using qualelia;

internal interface ITimeRangeExporter
{
	unsafe byte[] ExportTimeRange(TimeRange* range);
}
