/*
 * Enumerates directory entries through native find handles and exposes them as
 * FileScanner.FileEntry values. The constructor builds the search pattern from a directory that
 * always ends in a backslash, using "*" when no pattern is given. It keeps that pattern as an
 * unmanaged Unicode string owned by the instance. ReleaseHandles frees the find handle, the
 * pattern and the native find-data buffer. Dispose triggers that release. FileEnumerable hands out
 * the enumerator it built in its constructor on the first request and a new one on each later
 * request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class FileFindEnumerator : IEnumerator<FileScanner.FileEntry>
{
    private string directory;
    private IntPtr searchPattern;
    /// <summary>
    /// -1 is the Win32 invalid-handle value and means no search is open.
    /// </summary>
    unsafe private void* findHandle;
    unsafe private NativeFindData* findData;
    private FileScanner.FileEntry current;
    /// <summary>
    /// Set to 0 at construction.
    /// </summary>
    private int state;

    unsafe public FileFindEnumerator(string path, string pattern)
    {
        // For example, "C:\data" becomes "C:\data\", and an empty pattern then gives the search
        // text "C:\data\*".
        if (!path.EndsWith("\\"))
        {
            directory = path + "\\";
        }
        else
        {
            directory = path;
        }
        string text;
        if (string.IsNullOrEmpty(pattern))
        {
            text = directory + "*";
        }
        else
        {
            text = directory + pattern;
        }
        // Unmanaged copy that must be freed with FreeHGlobal. ReleaseHandles does this.
        IntPtr intPtr = Marshal.StringToHGlobalUni(text);
        searchPattern = intPtr;
        findHandle = (void*)(-1);
        findData = null;
        state = 0;
    }
    /// <summary>
    /// Each resource is checked and then set back to its empty marker, so calling this more than
    /// once does not close or free anything twice.
    /// </summary>
    unsafe private void ReleaseHandles()
    {
        void* handle = findHandle;
        if (handle != (void*)(-1))
        {
            NativeMethods.FindClose(handle);
            findHandle = (void*)(-1);
        }
        if (searchPattern != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(searchPattern);
            searchPattern = IntPtr.Zero;
        }
        NativeFindData* ptr = findData;
        if (ptr != null)
        {
            NativeMethods.Free(ptr);
            findData = null;
        }
    }
    public void Reset()
    {
    }
    public FileScanner.FileEntry Current
    {
        get
        {
            return current;
        }
    }
    object IEnumerator.Current
    {
        get
        {
            return current;
        }
    }

    /// <summary>
    /// Unmanaged resources are released only on the disposing path.
    /// </summary>
    protected virtual void Dispose10([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            ReleaseHandles();
        }
    }

    public void Dispose()
    {
        Dispose10(true);
        GC.SuppressFinalize(this);
    }
}
internal class FileEnumerable : IEnumerable<FileScanner.FileEntry>
{
    protected IEnumerator<FileScanner.FileEntry> enumerator;
    private string searchPath;
    private string searchPattern;
    /// <summary>
    /// Records whether the constructor-built enumerator has been handed out.
    /// </summary>
    private bool enumeratorTaken;
    public FileEnumerable(string path, string pattern)
    {
         searchPath = path;
         searchPattern = pattern;
         enumerator = new FileFindEnumerator(path, pattern);
    }
    public IEnumerator<FileScanner.FileEntry> GetEnumerator()
    {
        // The first caller gets the enumerator made in the constructor. Every later caller gets a
        // new search over the same path and pattern.
        if (!enumeratorTaken)
        {
            enumeratorTaken = true;
            return enumerator;
        }
        return new FileFindEnumerator(searchPath, searchPattern);
    }
    public IEnumerator GetNonGenericEnumerator()
    {
        return GetEnumerator();
    }
    IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetNonGenericEnumerator();
    }
}
