/// <summary>
/// Callback carrying an integer type, a channel name and an untyped value.
/// </summary>
internal delegate void LogHandler(int type, string channelName, object value);
