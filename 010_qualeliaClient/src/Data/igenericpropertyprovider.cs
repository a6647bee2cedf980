/*
 * Untyped property access by name; SetProperty reports success as a bool.
 */
namespace qualelia.Client.Data
{
    public interface IGenericPropertyProvider
    {
        string[] GetPropertyNames();
        object GetProperty(string propertyName);
        bool SetProperty(string propertyName, object value);
    }
}
