/*
 * SignalGroup: the name its callers use for removing a range of signals.
 */
public partial class SignalGroup
{
	public void RemoveSignals(SignalBase[] sigs, int index, int count)
	{
		RemoveSignalRange(sigs, index, count);
	}
}
