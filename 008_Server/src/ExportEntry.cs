internal partial class ExportEntry
{
	/// <summary>
	/// Compared with Equals in ServerIoDataProvider.IndexOf to find an entry.
	/// </summary>
	private qualelia.SignalId id;

	private ITimeRangeExporter exporter;

	private bool isActive;

	private bool isPending;

	public qualelia.SignalId Id => id;
}
