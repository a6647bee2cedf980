/*
 * ValidationContext: the state of a configuration check (base of ValidationReporter). Messages
 * go to the callback; the context counts errors and warnings.
 */
using System;
using System.Collections;
using System.ComponentModel;
using qualelia;

public abstract class ValidationContext
{
    public IValidateCallback Callback;
    public ArrayList PendingMessages;
    public int NestingLevel;
    public qualeliaMessageType OverallMessageType;
    public qualeliaMessageType SectionMessageType;
    public bool DeletedFlag;
    public int WarningCount;
    public int ErrorCount;
    public int MessageLimit = 100;
    public bool HasErrors;

    /// <summary>the object being validated (set by property-grid editors)</summary>
    public object Instance;
    public PropertyDescriptor PropertyDescriptor;

    /// <summary>all messages written through this context</summary>
    public readonly ArrayList Messages = new ArrayList();

    public virtual void AddMessage(qualeliaMessageType type, string text)
    {
        WriteMessage(type, text);
    }

    public virtual void WriteMessage(qualeliaMessageType type, string text)
    {
        ValidationMessage msg = new ValidationMessage(NestingLevel, type, text, 0);
        Messages.Add(msg);
        if (type == qualeliaMessageType.Error)
        {
            HasErrors = true;
            ErrorCount++;
            OverallMessageType = qualeliaMessageType.Error;
        }
        else if (type == qualeliaMessageType.Warning)
        {
            WarningCount++;
            if (OverallMessageType != qualeliaMessageType.Error)
                OverallMessageType = qualeliaMessageType.Warning;
        }
        if (Callback != null)
            Callback.Report(new ValidationMessage[] { msg });
    }
}
