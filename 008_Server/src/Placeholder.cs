/// <summary>
/// Empty internal class with no members or behavior.
/// </summary>
internal class Placeholder
{
}
