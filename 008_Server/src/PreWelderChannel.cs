/*
 * Wraps one pre-welder measurement configuration together with a reader and a cursor over its
 * boolean signal. Advance moves the reader forward each cycle. ReadBoolAt seeks the cursor to a
 * time, records the value there as State and returns it.
 */
using System.Runtime.InteropServices;
using qualelia.Server.Archiver;

internal partial class PreWelderChannel
{
	public ChannelWriter[] channelSignals;

	public ArchiveImporter[] outputs;

	protected MLPreWelderConfiguration configuration;

	protected SeriesBuilder reader;

	protected IChannelIterator cursor;

	/// <summary>
	/// Stays false until the first ReadBoolAt call.
	/// </summary>
	protected bool currentState;

	public MLPreWelderConfiguration Configuration => configuration;

	public bool State => currentState;

	public PreWelderChannel(MLPreWelderConfiguration preWelderConfiguration)
	{
		configuration = preWelderConfiguration;
		currentState = false;
	}

	public void Advance()
	{
		reader.Advance();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool ReadBoolAt(long time)
	{
		cursor.GotoX(time);
		bool state = cursor.CurrentBool;
		currentState = state;
		return state;
	}
}
