/// <summary>
/// Contract exposing one parameterless Refresh operation.
/// </summary>
public interface IRefreshable
{
    void Refresh();
}
