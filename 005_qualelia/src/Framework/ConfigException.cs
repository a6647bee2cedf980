/*
 * ConfigException: an error of the IO configuration, named by a resource key with arguments; fcq
 * holds the text (derived errors add to it).
 */
using System;

[Serializable]
public class ConfigException : Exception
{
    private string key;
    protected string fcq;

    protected ConfigException()
    {
        fcq = string.Empty;
    }

    public ConfigException(string key, params object[] args)
    {
        this.key = key;
        fcq = Localizer.GetString(key, args);
    }

    protected ConfigException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
    {
        fcq = base.Message;
    }

    public string Key
    {
        get { return key; }
    }

    public override string Message
    {
        get { return fcq; }
    }

    public string GetErrorText()
    {
        return fcq;
    }
}
