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

	// Returned by _IC21TrackerControl.GetControl; none of its members is called.
	public interface IC21TRMControl
	{
	}
}
