/// <summary>
/// Pairs a module with a start index; Reset sets them back to null and 0.
/// </summary>
internal struct ModuleCursor
{
    public ModuleBase module;

    public int startIndex;

    public void Reset()
    {
        this.module = null;
        this.startIndex = 0;
    }
}
