/*
 * Each class owns one fixed-size native block from NativeHeap, allocated when the object is
 * created: 1204 bytes for a CpuMessageHeader in MemoryMap, 60 bytes for a NativeBlockHandle in
 * MemoryRegion. Every release path frees the block only if the pointer is set and then nulls it,
 * so calling Dispose twice frees the block once. GetHandle and GetHandle2 return the same raw
 * pointer, which becomes null after Dispose; a pointer kept from before that points at freed
 * memory.
 */
using System;

internal unsafe class MemoryMap : IDisposable
{
    private CpuMessageHeader* header = (CpuMessageHeader*)NativeMethods.Alloc(1204);

    public MemoryMap()
    {
    }

    private void ReleaseNative()
    {
        CpuMessageHeader* current = this.header;
        if (current != null)
        {
            NativeMethods.FreeMemory(current);
            this.header = null;
        }
    }

    private void Destroy()
    {
        CpuMessageHeader* current = this.header;
        if (current != null)
        {
            NativeMethods.FreeMemory(current);
            this.header = null;
        }
    }

    /// <summary>
    /// Both branches free the same block the same way; either way the pointer is null afterwards.
    /// </summary>
    protected virtual void Release(bool disposing)
    {
        if (disposing)
        {
            CpuMessageHeader* current = this.header;
            if (current != null)
            {
                NativeMethods.FreeMemory(current);
                this.header = null;
            }
        }
        else
        {
            this.ReleaseNative();
        }
    }

    /// <summary>
    /// Frees the block at once and then tells the runtime not to finalize the object.
    /// </summary>
    public void Dispose()
    {
        this.Release(true);
        GC.SuppressFinalize(this);
    }

    public static CpuMessageHeader* GetHandle2(MemoryMap map)
    {
        return map.header;
    }

    public static CpuMessageHeader* GetHandle(MemoryMap map)
    {
        return map.header;
    }
}

internal unsafe class MemoryRegion : IDisposable
{
    private NativeBlockHandle* block = (NativeBlockHandle*)NativeMethods.Alloc(60);

    public MemoryRegion()
    {
    }

    private void ReleaseNative()
    {
        NativeBlockHandle* current = this.block;
        if (current != null)
        {
            NativeMethods.FreeMemory(current);
            this.block = null;
        }
    }

    private void Destroy()
    {
        NativeBlockHandle* current = this.block;
        if (current != null)
        {
            NativeMethods.FreeMemory(current);
            this.block = null;
        }
    }

    /// <summary>
    /// Either value of disposing frees the block once and leaves the pointer null.
    /// </summary>
    protected virtual void Release(bool disposing)
    {
        if (disposing)
        {
            NativeBlockHandle* current = this.block;
            if (current != null)
            {
                NativeMethods.FreeMemory(current);
                this.block = null;
            }
        }
        else
        {
            this.ReleaseNative();
        }
    }

    public void Dispose()
    {
        this.Release(true);
        GC.SuppressFinalize(this);
    }

    public static NativeBlockHandle* GetHandle2(MemoryRegion region)
    {
        return region.block;
    }

    public static NativeBlockHandle* GetHandle(MemoryRegion region)
    {
        return region.block;
    }
}
