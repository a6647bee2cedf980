/// <summary>
/// Report detail from Silent (0) through Brief and Summary up to Full (3).
/// </summary>
internal enum ReportLevel
{
	Full = 3,
	Summary = 2,
	Brief = 1,
	Silent = 0
}
