// The common step of TriggerScanner: the largest time step that hits every sample of both time bases.
internal static partial class NativeMethods
{
	public static int CommonStep(int step, int xBase)
	{
		while (xBase != 0)
		{
			int rest = step % xBase;
			step = xBase;
			xBase = rest;
		}
		return step;
	}
}
