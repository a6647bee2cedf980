/// <summary>
/// Measures a label as its first character's numeric code, or zero when empty.
/// </summary>
internal class LeadingCharMeasure : ExpressionChannelData
{
	public LeadingCharMeasure(string name, SignalBinding binding) : base(name, binding)
	{
	}

	protected override float MeasureLabel()
	{
		string label = base.Descriptor.Label;
		if (label.Length > 0)
		{
			// The char widens implicitly to float, so a label starting with 'A' gives 65.
			return label[0];
		}
		return 0f;
	}
}
