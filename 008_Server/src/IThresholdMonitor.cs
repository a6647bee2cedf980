/*
 * Contract for trying to set a threshold, reading the state and resetting it.
 */
using System.Runtime.InteropServices;

internal interface IThresholdMonitor
{
	[return: MarshalAs(UnmanagedType.U1)]
	bool TrySetThreshold(float current_global_time);

	EncodedBlock GetState();

	void ResetThreshold();
}
