/// <summary>
/// Export formats; None is 0, the default for an unset field.
/// </summary>
internal enum ExportFormat
{
	Excel = 4,
	Csv = 3,
	Text = 2,
	Binary = 1,
	None = 0
}
