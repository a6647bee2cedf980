/*
 * ModuleLinkProperty: one module link of a SignalLink[] shown by LinkArrayConverter as a read-only
 * grid entry ("#0", "#1", ...).
 */
using System;
using System.ComponentModel;

/// <summary>
/// Serves one fixed link: GetValue ignores the component it is given and returns the link passed to
/// the constructor.
/// </summary>
public class ModuleLinkProperty : PropertyDescriptor
{
    protected SignalLink link;

    public ModuleLinkProperty(SignalLink link, string name)
        : base(name, null)
    {
        this.link = link;
    }

    public override Type ComponentType
    {
        get { return typeof(SignalLink[]); }
    }

    public override bool IsReadOnly
    {
        get { return true; }
    }

    public override Type PropertyType
    {
        get { return typeof(SignalLink); }
    }

    public override bool CanResetValue(object component)
    {
        return false;
    }

    public override object GetValue(object component)
    {
        return link;
    }

    /// <summary>
    /// Reset and set do nothing, CanResetValue is false and the value is not marked for
    /// serialization, matching the read-only flag.
    /// </summary>
    public override void ResetValue(object component)
    {
    }

    public override void SetValue(object component, object value)
    {
    }

    public override bool ShouldSerializeValue(object component)
    {
        return false;
    }
}
