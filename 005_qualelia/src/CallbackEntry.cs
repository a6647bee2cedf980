/*
 * A serializable record that pairs an index, title and path with a callback and with flags.
 */
using System;

[global::System.Serializable]
public class CallbackEntry
{
	public int Index;

	public string Title;

	public bool IsActive;

	public qualelia.IQualeliaCallback Callback;

	public string Path;

	public string Message;

	public bool IsLocked;

	public int Priority;

	public bool IsHidden;

	public CallbackEntry(int index, string title, string path)
	{
		Index = index;
		Title = title;
		Path = path;
		// Message starts as an empty string rather than null.
		Message = string.Empty;
	}
}
