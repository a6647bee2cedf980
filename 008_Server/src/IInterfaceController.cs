/*
 * Contract for activating, starting and configuring an interface; SetActive and IsRunning marshal
 * their bool as one byte.
 */
using System.Runtime.InteropServices;
using qualelia.IoConfiguration;

internal interface IInterfaceController
{
	void SetActive([MarshalAs(UnmanagedType.U1)] bool value);

	void Start();

	[return: MarshalAs(UnmanagedType.U1)]
	bool IsRunning();

	void Configure(CTechnostringInterfaceConfig map);
}
