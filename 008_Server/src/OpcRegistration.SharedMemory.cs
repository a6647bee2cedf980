// The shared memory of the native OPC server (qualelia.qualeliaPdaOPC) that OpcRegistration keeps up to date:
// the driver information and the time of the last diagnosis message. The native OPC server is a Windows COM
// server that is not here and its shared memory is never mapped (m_shMem stays null), so there is nothing
// to write into.
using System;

internal static unsafe partial class NativeHelpers
{
	public static void UpdateQualeliaLinkInfo(NativeHeader* sharedMemory, ChannelList driverName)
	{
		if (sharedMemory == null)
		{
			return;
		}
	}

	public static void UpdateFobTimeInfo(NativeHeader* sharedMemory, DateTime time, long milliseconds)
	{
		if (sharedMemory == null)
		{
			return;
		}
	}
}
