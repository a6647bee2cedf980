/*
 * ConfigException: an error of the IO configuration, named by a resource key with arguments.
 */
using System;

[Serializable]
public class ConfigException : Exception
{
    private string key;
    private string[] args;

    public ConfigException(string key, params string[] args)
        : base(Localizer.GetString(key, args))
    {
        this.key = key;
        this.args = args;
    }

    protected ConfigException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
    {
    }

    public string Key
    {
        get { return key; }
    }

    public string GetErrorText()
    {
        return Message;
    }
}
