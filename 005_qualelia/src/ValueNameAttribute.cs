/*
 * An attribute that attaches one name string to a property; overriding properties inherit it.
 */
using System;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class ValueNameAttribute : Attribute
{
    public string Name;

    public ValueNameAttribute(string name)
    {
        this.Name = name;
    }
}
