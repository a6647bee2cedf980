// Stand-in for the licence dongle, which is not here: it always reports that no dongle is present.
// The licence block it hands out is all zeros (no customer, no options, no seats), so every
// licence check of the program stays in force and fails as it does without a dongle.
using System;
using System.Runtime.InteropServices;

namespace qualeliaHW
{
	public static class Dongle
	{
		/// <summary>Size of the licence block image.</summary>
		public const int BlockSize = 512;

		public static bool IsPresent
		{
			get { return false; }
		}

		/// <summary>Maps the licence block: with no dongle, a zeroed block.</summary>
		public static IntPtr OpenBlock()
		{
			IntPtr block = Marshal.AllocHGlobal(BlockSize);
			Marshal.Copy(new byte[BlockSize], 0, block, BlockSize);
			return block;
		}

		public static void ReleaseBlock(IntPtr block)
		{
			if (block != IntPtr.Zero)
				Marshal.FreeHGlobal(block);
		}
	}
}
