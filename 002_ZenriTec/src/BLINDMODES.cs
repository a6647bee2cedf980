namespace ZenriTec
{
	public enum BLINDMODES
	{
		BLINDMODE_PULL	= 0x00,		// Default mode
		BLINDMODE_PUSH	= 0x01		// Send images to display
	}
}
