/// <summary>
/// Contract exposing one parameterless Initialize call.
/// </summary>
public interface IInitializable
{
    void Initialize();
}
