/// <summary>
/// Contract that receives one error message as a plain string.
/// </summary>
public interface IErrorReporter
{
    void ReportError(string message);
}
