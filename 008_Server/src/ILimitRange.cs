/*
 * Contract for setting lower and upper limits and testing whether the current sample lies within
 * them.
 */
using System.Runtime.InteropServices;

internal interface ILimitRange
{
	void SetLowerLimit(float global_time);

	void SetUpperLimit(float value);

	[return: MarshalAs(UnmanagedType.U1)]
	bool IsWithinLimits();

	float CurrentSample { get; }
}
