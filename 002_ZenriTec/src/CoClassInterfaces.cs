using System.Runtime.InteropServices;

namespace ZenriTec
{
	// The type library's coclass interface of CC21TrackerDisplay (the type the Dropped event passes),
	// as tlbimp declares it: the default interface IC21TrackerDisplay under the coclass name.
	[ComImport]
	[Guid("C5DB317F-2BB8-473F-8844-372A99A209B3")]
	public interface CC21TrackerDisplay : IC21TrackerDisplay
	{
	}

	// The coclass interface of C21TrackerDisplayVb6: its default interface IC21TrackerDisplayVb6 under the coclass name.
	[ComImport]
	[Guid("630EC955-A310-4803-B085-7EE841189230")]
	public interface C21TrackerDisplayVb6 : IC21TrackerDisplayVb6
	{
	}

	// Synchronised playback of several displays: the reference clock and buffer master they share.
	public interface IC21SyncMaster
	{
		void GetReferenceClock([MarshalAs(UnmanagedType.Interface)] out IReferenceClock ppRefClock);
		void GetBufferMaster([MarshalAs(UnmanagedType.Interface)] out IC21DsBufferMaster ppBufferMaster);
	}

	// Returned by _IC21TrackerControl.GetControl; none of its members is called.
	public interface IC21TRMControl
	{
	}
}
