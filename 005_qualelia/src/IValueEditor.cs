/*
 * Contract that edits an object value, given a type-descriptor context and a service provider, and
 * returns the result.
 */
using System;
using System.ComponentModel;
using System.Runtime;

public interface IValueEditor
{
    object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value);
}
