using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal unsafe class ControlBlockBuffer : IDisposable
{
    /// <summary>
    /// A fixed 64-byte unmanaged block is allocated when the object is created; AllocHGlobal does
    /// not clear it and throws OutOfMemoryException on failure.
    /// </summary>
    private ControlBlock* m_block = (ControlBlock*)Marshal.AllocHGlobal(64).ToPointer();

    ~ControlBlockBuffer()
    {
        Release(false);
    }

    private void Free()
    {
        // The pointer is set to null after freeing, so Dispose followed by the finalizer, or a
        // repeated Dispose, frees the block only once.
        ControlBlock* block = m_block;
        if (block != null)
        {
            Marshal.FreeHGlobal(new IntPtr(block));
            m_block = null;
        }
    }

    public static ControlBlock* GetBuffer(ControlBlockBuffer buffer)
    {
        // The pointer is only valid until Dispose or finalization; after that this returns null.
        return buffer.m_block;
    }

    public static ControlBlock* GetBufferHandle(ControlBlockBuffer buffer)
    {
        return buffer.m_block;
    }

    protected virtual void Release(bool disposing)
    {
        Free();
    }

    public void Dispose()
    {
        Release(true);
        GC.SuppressFinalize(this);
    }
}

internal unsafe class RequestBuffer : IDisposable
{
    /// <summary>
    /// A 1024-byte block with the same lifetime rules as ControlBlockBuffer; DeviceSession writes
    /// its requests here as 16-bit words.
    /// </summary>
    private RequestBlock* m_block = (RequestBlock*)Marshal.AllocHGlobal(1024).ToPointer();

    ~RequestBuffer()
    {
        Release(false);
    }

    private void Free()
    {
        RequestBlock* block = m_block;
        if (block != null)
        {
            Marshal.FreeHGlobal(new IntPtr(block));
            m_block = null;
        }
    }

    public static RequestBlock* GetBuffer(RequestBuffer buffer)
    {
        return buffer.m_block;
    }

    public static RequestBlock* GetBufferHandle(RequestBuffer buffer)
    {
        return buffer.m_block;
    }

    protected virtual void Release(bool disposing)
    {
        Free();
    }

    public void Dispose()
    {
        Release(true);
        GC.SuppressFinalize(this);
    }
}

internal unsafe class ResponseBuffer : IDisposable
{
    /// <summary>
    /// The largest block, 64448 bytes, freed once in the same way as the other buffers.
    /// </summary>
    private DataBlock* m_block = (DataBlock*)Marshal.AllocHGlobal(64448).ToPointer();

    ~ResponseBuffer()
    {
        Release(false);
    }

    private void Free()
    {
        DataBlock* block = m_block;
        if (block != null)
        {
            Marshal.FreeHGlobal(new IntPtr(block));
            m_block = null;
        }
    }

    public static DataBlock* GetBuffer(ResponseBuffer buffer)
    {
        return buffer.m_block;
    }

    public static DataBlock* GetBufferHandle(ResponseBuffer buffer)
    {
        return buffer.m_block;
    }

    protected virtual void Release(bool disposing)
    {
        Free();
    }

    public void Dispose()
    {
        Release(true);
        GC.SuppressFinalize(this);
    }
}

internal unsafe class ConfigBuffer : IDisposable
{
    /// <summary>
    /// A 1200-byte block, freed once in the same way as the other buffers.
    /// </summary>
    private ConfigBlock* m_block = (ConfigBlock*)Marshal.AllocHGlobal(1200).ToPointer();

    ~ConfigBuffer()
    {
        Release(false);
    }

    private void Free()
    {
        ConfigBlock* block = m_block;
        if (block != null)
        {
            Marshal.FreeHGlobal(new IntPtr(block));
            m_block = null;
        }
    }

    public static ConfigBlock* GetBuffer(ConfigBuffer buffer)
    {
        return buffer.m_block;
    }

    public static ConfigBlock* GetBufferHandle(ConfigBuffer buffer)
    {
        return buffer.m_block;
    }

    protected virtual void Release(bool disposing)
    {
        Free();
    }

    public void Dispose()
    {
        Release(true);
        GC.SuppressFinalize(this);
    }
}

internal unsafe class StatusBuffer : IDisposable
{
    /// <summary>
    /// An 800-byte block, freed once in the same way as the other buffers.
    /// </summary>
    private StatusBlock* m_block = (StatusBlock*)Marshal.AllocHGlobal(800).ToPointer();

    ~StatusBuffer()
    {
        Release(false);
    }

    private void Free()
    {
        StatusBlock* block = m_block;
        if (block != null)
        {
            Marshal.FreeHGlobal(new IntPtr(block));
            m_block = null;
        }
    }

    public static StatusBlock* GetBuffer(StatusBuffer buffer)
    {
        return buffer.m_block;
    }

    public static StatusBlock* GetBufferHandle(StatusBuffer buffer)
    {
        return buffer.m_block;
    }

    protected virtual void Release(bool disposing)
    {
        Free();
    }

    public void Dispose()
    {
        Release(true);
        GC.SuppressFinalize(this);
    }
}

internal partial class DeviceSession : IDisposable
{
    /// <summary>
    /// These three buffers belong to the session and are freed by ReleaseResources.
    /// </summary>
    public readonly ControlBlockBuffer ControlBuffer;
    public readonly RequestBuffer RequestPayload;
    public readonly ResponseBuffer ResponseData;
    private int m_requestCount;
    private int m_responseCount;
    private int m_flags;

    public unsafe void SendInitRequest()
    {
        // Request layout as 16-bit words: word 0 holds 16, word 2 the command (1 init, 2 reset, 3
        // channel), word 3 a channel number and word 4 an enable flag.
        short* request = (short*)RequestBuffer.GetBufferHandle(RequestPayload);
        request[0] = 16;
        request[2] = 1;
        request[3] = 0;
        request[4] = 0;
        SubmitRequest();
        // Init and reset both wait for state 2, while channel requests take their expected state
        // from the caller.
        AwaitResponse(2);
    }

    public unsafe void SendResetRequest()
    {
        short* request = (short*)RequestBuffer.GetBufferHandle(RequestPayload);
        request[0] = 16;
        request[2] = 2;
        request[3] = 0;
        request[4] = 0;
        SubmitRequest();
        AwaitResponse(2);
    }

    public static string GetModeName(ushort mode)
    {
        switch (mode)
        {
            case 0:
                return "DPMS";
            case 1:
                return "L2B 32 real";
        }
        // Any other value is returned with its number, so an unknown mode can still be traced in
        // logs.
        return "Unknown (" + mode.ToString() + ")";
    }

    public static string GetErrorMessage(ushort errorCode)
    {
        switch (errorCode)
        {
            case 1:
                return "Error requesting local memory";
            case 2:
                return "Error requesting VPORT memory";
            case 3:
                return "Error reading cycle time";
            case 4:
                return "Error in DB address (<0x80000000)";
            case 5:
                return "Unknown command ID from AcquisitionHost";
            case 6:
                return "Block B is not in the expected state";
            case 7:
                return "The cycle time of block B is 0 or larger than the cycle time of block A";
            case 8:
                return "DBT connector is not or incorrectly connected";
            case 9:
                return "DB too small (< 2112 bytes)";
            case 12:
                return "The number of requested signals is too large (> 512)";
            case 15:
                return "Unsupported data channel type";
            case 16:
                return "Unknown data channel type";
            case 17:
                return "Block B hasn't reported itself";
            case 18:
                return "No valid signals requested";
            case 20:
                return "Error reading own BGT name";
            case 21:
                return "Error reading own PN name";
            case 32:
                return "Error in command order";
            case 34:
                return "Addressbook buffer is full";
            case 35:
                return "Error in function call";
            case 36:
                return "Error in addressbook structure";
            case 40:
                return "Error in function sda_afpi_fp_name";
            case 41:
                return "Error in function sda_afpi_fb_anzahl_in_fp";
            case 42:
                return "Error in function sda_afpi_fp_handle_nach_fb_nr";
            case 43:
                return "Error in function sda_afpi_fb_name";
            case 44:
                return "Error in function sda_afpi_fbk_anzahl";
            case 45:
                return "Error in function sda_afpi_fbk_name";
            case 46:
                return "Error in function sda_afpi_fbk_kbs";
        }
        // Codes missing from the table keep their number in the text instead of being dropped.
        return "Unknown global error (" + errorCode.ToString() + ")";
    }

    private unsafe void SendChannelRequest(int channel, bool enable, int expectedState)
    {
        short* request = (short*)RequestBuffer.GetBufferHandle(RequestPayload);
        request[0] = 16;
        request[2] = 3;
        request[3] = (short)channel;
        // The enable flag is sent as 1 or 0 in word 4.
        request[4] = (short)(enable ? 1 : 0);
        SubmitRequest();
        AwaitResponse(expectedState);
    }

    private int CountNameBlocks(List<string> names)
    {
        int blocks = 0;
        int used = 0;
        foreach (string name in names)
        {
            int length = name.Length + 1;
            // Names are packed greedily into blocks of at most 996 bytes, each taking its length
            // plus one terminator byte. Example: lengths 500 and 500 need 501 each; 501 + 501 =
            // 1002 > 996, so the second starts a new block and the result is 2. An empty list
            // gives 0.
            if (used + length > 996)
            {
                blocks++;
                used = length;
            }
            else
            {
                used += length;
            }
        }
        if (used > 0)
        {
            blocks++;
        }
        return blocks;
    }

    private unsafe int EncodeName(string name, sbyte* target)
    {
        int pos = 0;
        for (int i = 0; i < name.Length; i++)
        {
            char c = name[i];
            if (c == '.')
            {
                // Dots become backslashes, percent signs become colons and backslashes become zero
                // bytes; other chars keep only their low 8 bits through the unchecked cast.
                target[pos] = (sbyte)'\\';
            }
            else if (c == '%')
            {
                target[pos] = (sbyte)':';
            }
            else if (c == '\\')
            {
                target[pos] = 0;
            }
            else
            {
                target[pos] = (sbyte)c;
            }
            pos++;
        }
        target[pos] = 0;
        // The return counts the terminator, so it equals name.Length + 1, the same size
        // CountNameBlocks uses. Example: "a.b" writes 'a', '\\', 'b', 0 and returns 4. The target
        // must hold at least that many bytes.
        return pos + 1;
    }

    public void Initialize()
    {
    }

    protected virtual void ReleaseResources(bool disposing)
    {
        if (disposing)
        {
            // Nested finally blocks make sure the request and control buffers are still disposed
            // when an earlier Dispose throws.
            try
            {
                ResponseData.Dispose();
            }
            finally
            {
                try
                {
                    RequestPayload.Dispose();
                }
                finally
                {
                    ControlBuffer.Dispose();
                }
            }
        }
    }

    public void Dispose()
    {
        ReleaseResources(true);
        GC.SuppressFinalize(this);
    }
}
