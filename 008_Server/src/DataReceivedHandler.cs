/// <summary>
/// Callback that receives a byte buffer together with a separate size value.
/// </summary>
internal delegate void DataReceivedHandler(byte[] buf, int size);
