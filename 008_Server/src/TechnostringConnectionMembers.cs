// The rest of the technostring interface connections (TechnostringConnections.cs): the board memory poll, the OPC item refresh and
// the small helpers they call.
using System;
using System.Net;
using System.Threading;
using OPCDA.NET;

/// <summary>Text of an OPC result code.</summary>
internal static class OpcResultText
{
    public static string resultToString(int result)
    {
        return string.Format("0x{0:X8}", result);
    }

    public static string resultToString(string message)
    {
        return message;
    }
}

/// <summary>Whether a computer name names this machine.</summary>
internal partial class MachineHelper
{
    public static bool IsLocal(string computerName)
    {
        if (string.IsNullOrEmpty(computerName) || string.Compare(computerName, "localhost", true) == 0
            || string.Compare(computerName, Environment.MachineName, true) == 0)
        {
            return true;
        }
        IPAddress address;
        return IPAddress.TryParse(computerName, out address) && IPAddress.IsLoopback(address);
    }
}

internal partial class BoardMemoryConnection
{
    /// <summary>Starts polling the board memory.</summary>
    public virtual void SetActive(bool isContinue)
    {
        using (new LockScope(SyncLock))
        {
            if (!Started)
            {
                Started = true;
                InError = false;
                LastCounter = 0;
                StatusText = ResourceText.GetString("TextFileRunning");
                PollTimer.Change(100, Timeout.Infinite);
            }
        }
    }

    /// <summary>
    /// Reads the counter (a short at CounterOffset) of the board memory; when it changed, the technostring of
    /// DataLength bytes at DataOffset (byte pairs swapped with SwapMode 1) is handed to the receiver.
    /// </summary>
    protected void PADTtimer(object state)
    {
        using (new LockScope(SyncLock))
        {
            if (!Started)
            {
                return;
            }
            try
            {
                ApplyContext driver = PdaServer.Instance.ApplyContext;
                ChannelInfo board = new ChannelInfo((uint)BoardIndex);
                short counter = BitConverter.ToInt16(driver.ReadMemory(board, CounterOffset, 2), 0);
                if (counter != LastCounter)
                {
                    LastCounter = counter;
                    int length = Math.Min(DataLength, ReadBuffer.Length);
                    Array.Copy(driver.ReadMemory(board, DataOffset, length), ReadBuffer, length);
                    if (SwapMode == 1)
                    {
                        for (int i = 0; i + 1 < length; i += 2)
                        {
                            byte b = ReadBuffer[i];
                            ReadBuffer[i] = ReadBuffer[i + 1];
                            ReadBuffer[i + 1] = b;
                        }
                    }
                    int end = Array.IndexOf(ReadBuffer, (byte)0, 0, length);
                    Receiver.textToPda(TextEncoding.GetString(ReadBuffer, 0, end < 0 ? length : end), true);
                }
                InError = false;
            }
            catch (Exception ex)
            {
                StatusText = ex.Message;
                InError = true;
            }
            PollTimer.Change(100, Timeout.Infinite);
        }
    }
}

internal partial class OpcDaConnection
{
    /// <summary>The item's new value (of an array item the element ItemIndex) is the technostring.</summary>
    protected void OnRefresh(object sender, RefreshEventArgs e)
    {
        if (e.items == null || e.items.Length == 0 || e.items[0].DataValue == null)
        {
            return;
        }
        object value = e.items[0].DataValue;
        Array array = value as Array;
        if (array != null && !(value is char[]))
        {
            if (ItemIndex < 0 || ItemIndex >= array.Length)
            {
                return;
            }
            value = array.GetValue(ItemIndex);
        }
        string text = value is char[] ? new string((char[])value) : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        Receiver.textToPda(text, true);
    }
}
