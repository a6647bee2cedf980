/*
 * ConfigException: an error of the IO configuration, named by a resource key with arguments; errorText
 * holds the text (derived errors add to it).
 */
using System;

[Serializable]
public class ConfigException : Exception
{
    private string key;
    protected string errorText;

    protected ConfigException()
    {
        errorText = string.Empty;
    }

    public ConfigException(string key, params object[] args)
    {
        this.key = key;
        errorText = Localizer.GetString(key, args);
    }

    protected ConfigException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
    {
        errorText = base.Message;
    }

    public string Key
    {
        get { return key; }
    }

    public override string Message
    {
        get { return errorText; }
    }

    public string GetErrorText()
    {
        return errorText;
    }
}
