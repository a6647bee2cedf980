// The rest of FileFindEnumerator: the files of the folder that match the pattern, one after the other, through
// the Windows file search (kernel32 FindFirstFileW/FindNextFileW); subfolders are skipped. Dispose closes the search.
using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>The Windows WIN32_FIND_DATAW structure of one found file.</summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal unsafe struct NativeFindData
{
	public uint FileAttributes;
	public long CreationTime;
	public long LastAccessTime;
	public long LastWriteTime;
	public uint FileSizeHigh;
	public uint FileSizeLow;
	public uint Reserved0;
	public uint Reserved1;
	public fixed char FileName[260];
	public fixed char AlternateFileName[14];
}

internal partial class FileFindEnumerator
{
	public unsafe bool MoveNext()
	{
		while (state != 2)
		{
			bool found;
			if (state == 0)
			{
				findData = (NativeFindData*)NativeMethods.Alloc(sizeof(NativeFindData));
				findHandle = NativeMethods.FindFirstFile((char*)searchPattern, findData);
				found = findHandle != (void*)(-1);
				state = 1;
			}
			else
			{
				found = NativeMethods.FindNextFile(findHandle, findData);
			}
			if (!found)
			{
				state = 2;
				return false;
			}
			if ((findData->FileAttributes & 0x10) == 0)
			{
				current = new FileScanner.FileEntry(new FileInfo(directory + new string(findData->FileName)));
				return true;
			}
		}
		return false;
	}
}

internal static unsafe partial class NativeMethods
{
	[DllImport("kernel32.dll", EntryPoint = "FindFirstFileW", CharSet = CharSet.Unicode)]
	public static extern void* FindFirstFile(char* fileName, NativeFindData* findData);

	[DllImport("kernel32.dll", EntryPoint = "FindNextFileW", CharSet = CharSet.Unicode)]
	[return: MarshalAs(UnmanagedType.Bool)]
	public static extern bool FindNextFile(void* findHandle, NativeFindData* findData);

	[DllImport("kernel32.dll")]
	[return: MarshalAs(UnmanagedType.Bool)]
	public static extern bool FindClose(void* findHandle);

	public static void Free(NativeFindData* block)
	{
		FreeMemory(block);
	}
}
