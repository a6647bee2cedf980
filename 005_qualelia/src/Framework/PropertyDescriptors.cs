/*
 * Property-grid descriptors of the model: LockedPropertyDescriptor wraps a property and makes it
 * read-only while its module is locked (and lets the owner change category, visibility, mode);
 * UnitPropertyDescriptor shows a numeric property scaled and with a unit (e.g. a timebase in
 * 10 µs ticks as ms).
 */
using System;
using System.ComponentModel;
using System.Globalization;

/// <summary>
/// Wraps another descriptor and passes type, value and serialization questions through to it, while
/// keeping its own read-only flag, category, visibility and optional converter, which the owner can
/// change after construction. SetValue and ResetValue stop at the read-only flag, so a locked
/// property cannot be written through the grid. UnitPropertyDescriptor builds on this: the grid
/// sees a string such as "2.5 ms", made by dividing the stored number by the scale. Edited text is
/// multiplied back, rounded and converted to the wrapped property's type before the locked check
/// runs.
/// </summary>
public class LockedPropertyDescriptor : PropertyDescriptor
{
    protected PropertyDescriptor inner;
    private bool readOnly;
    private bool visible = true;
    private string category;
    private TypeConverter converter;

    public LockedPropertyDescriptor(PropertyDescriptor pd, bool locked)
        : base(pd)
    {
        inner = pd;
        // The flag starts true when the module is locked or the wrapped property is read-only
        // itself; SetReadOnly can later override either case.
        readOnly = locked || pd.IsReadOnly;
        category = pd.Category;
    }

    public LockedPropertyDescriptor(PropertyDescriptor pd, bool locked, TypeConverter converter)
        : this(pd, locked)
    {
        this.converter = converter;
    }

    public void SetReadOnly(bool value)
    {
        readOnly = value;
    }

    /// <summary>mode 0: editable unless locked; other modes: read-only</summary>
    public void SetMode(int mode)
    {
        // This only ever sets the flag, so mode 0 does not clear a read-only state set earlier by
        // SetReadOnly(true) or by locking.
        if (mode != 0)
            readOnly = true;
    }

    public void ChangeCategory(string newCategory)
    {
        category = newCategory;
    }

    /// <summary>moves the property to the numbered category (Localizer key "Category" + index)</summary>
    public void ChangeCategory(int index)
    {
        category = Localizer.GetString("Category" + index.ToString());
    }

    public void SetVisibility(bool value)
    {
        visible = value;
    }

    /// <summary>makes the grid refresh the given scope when the property changes</summary>
    public void SetRefreshProperties(RefreshProperties value)
    {
        // A new, longer array is built and assigned, because assigning AttributeArray is what
        // makes the base class rebuild its Attributes collection.
        Attribute[] old = AttributeArray;
        Attribute[] attrs = new Attribute[old.Length + 1];
        old.CopyTo(attrs, 0);
        attrs[old.Length] = new RefreshPropertiesAttribute(value);
        AttributeArray = attrs;
    }

    public override string Category
    {
        get { return category; }
    }

    public override bool IsBrowsable
    {
        // The property is hidden when either this descriptor or the wrapped one says so.
        get { return visible && inner.IsBrowsable; }
    }

    public override TypeConverter Converter
    {
        // A converter passed to the three-argument constructor wins over the wrapped property's
        // own converter.
        get { return converter ?? inner.Converter; }
    }

    public override bool IsReadOnly
    {
        get { return readOnly; }
    }

    public override Type ComponentType
    {
        get { return inner.ComponentType; }
    }

    public override Type PropertyType
    {
        get { return inner.PropertyType; }
    }

    public override bool CanResetValue(object component)
    {
        return !readOnly && inner.CanResetValue(component);
    }

    public override object GetValue(object component)
    {
        return inner.GetValue(component);
    }

    public override void ResetValue(object component)
    {
        if (!readOnly)
            inner.ResetValue(component);
    }

    public override void SetValue(object component, object value)
    {
        // The exception carries a localized message that names the wrapped property.
        if (readOnly)
            throw new InvalidOperationException(Localizer.GetString("ErrIELockedModule", inner.Name, string.Empty));
        inner.SetValue(component, value);
    }

    public override bool ShouldSerializeValue(object component)
    {
        return inner.ShouldSerializeValue(component);
    }
}

public class UnitPropertyDescriptor : LockedPropertyDescriptor
{
    private double scale;
    private string unit;

    public UnitPropertyDescriptor(double scale, string unit, PropertyDescriptor pd, bool locked)
        : base(pd, locked)
    {
        this.scale = scale;
        this.unit = unit;
    }

    public string Unit
    {
        get { return unit; }
    }

    public override Type PropertyType
    {
        get { return typeof(string); }
    }

    public override TypeConverter Converter
    {
        get { return new StringConverter(); }
    }

    public override object GetValue(object component)
    {
        // With scale 100 and unit "ms", a stored value of 250 becomes 2.5 and shows as "2.5 ms",
        // using the current culture's decimal separator.
        double v = Convert.ToDouble(inner.GetValue(component), CultureInfo.InvariantCulture) / scale;
        return v.ToString(CultureInfo.CurrentCulture) + " " + unit;
    }

    public override void SetValue(object component, object value)
    {
        string s = Convert.ToString(value, CultureInfo.CurrentCulture).Trim();
        // The unit suffix is optional, so "2.5 ms" and "2.5" both give 2.5. Times 100 that is 250,
        // which Math.Round keeps as 250; it is then converted to the wrapped type and passes
        // through the base lock check.
        if (s.EndsWith(unit))
            s = s.Substring(0, s.Length - unit.Length).Trim();
        double v = double.Parse(s, CultureInfo.CurrentCulture) * scale;
        base.SetValue(component, Convert.ChangeType(Math.Round(v), inner.PropertyType, CultureInfo.InvariantCulture));
    }
}
