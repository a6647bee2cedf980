/*
 * Wraps a session of a COM online server for historical data acquisition, plus a facade used by
 * the rest of the server. PcsOnlineSession opens the session and starts an STA thread that owns a
 * hidden NotificationWindow. That window's handle is passed to the session with SetNotifyWindow,
 * and WndProc handles the notification messages. StartHistoryQuery registers the address book's
 * variables as a range. The window then polls GetRange on a 500 ms timer, and when the query is
 * reported finished it fetches the bytes with GetData for ProcessHistoryData. Disposal closes the
 * window on its own thread, joins that thread, then releases native buffers and COM objects.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using PadtOnlineServerLib;
using qualelia.IoConfiguration;


#region PcsOnlineSession
internal partial class PcsOnlineSession : IDisposable
{
	/// <summary>
	/// Notifications arrive as window messages numbered from this base; WndProc subtracts it, so
	/// message 2131 maps to offset 5, the finished history query.
	/// </summary>
	const Int32 PADT_ONLINE_SERVER_NOTIFY_MESSAGE					= 2126;
	const Int32 PADT_ONLINE_SERVER_NOTIFY_STATUS_DATA				= 0;
	const Int32 PADT_ONLINE_SERVER_NOTIFY_RELATIVE_POSITION		= 1;
	const Int32 PADT_ONLINE_SERVER_NOTIFY_CRD_CHANGE				= 2;
	const Int32 PADT_ONLINE_SERVER_NOTIFY_LOST_CONNECTION			= 4;
	const Int32 PADT_ONLINE_SERVER_NOTIFY_HIST_QUERY_FINISHED		= 5;
	const Int32 PADT_ONLINE_SERVER_NOTIFY_VARTAB_UPLOAD_FINISHED	= 6;

	private PadtOnlineServerLib.IPadtOnlineServer m_server;
	private PadtOnlineServerLib.IPadtOnlineSession m_session;

	private Thread m_evt_handler;
	private NotificationWindow m_evt_window;
	/// <summary>
	/// Set by the notify thread once the window exists and its handle has been registered with the
	/// session.
	/// </summary>
	private ManualResetEvent m_evt_window_created;

	public unsafe PcsOnlineSession( String session_name )
	{
		m_data_lock			= new Object();
		m_start_rendezvous	= new AutoResetEvent( false );
		m_evt_window_created	= new ManualResetEvent( false );
		m_mem_buffer		= null;
		m_addressbook		= null;
		m_lock				= new Object();

		m_server		= new PadtOnlineServerLib.PadtOnlineServerClass();

		string user = "", passw = "";
		// Empty user and password and 0 are passed as given; a null session aborts construction
		// with a localized error before any thread starts.
		m_session		= m_server.GetOnlineSession( session_name, user, passw, 0 ) as PadtOnlineServerLib.IPadtOnlineSession;
		if( m_session == null )
			throw new System.Exception( ResourceText.GetFormatted1( "OpenPcsCreateSessionFailed", session_name ) );

		m_evt_handler		= new Thread( new ThreadStart( evt_thread ) );
		m_evt_handler.ApartmentState	= ApartmentState.STA;
		m_evt_handler.Priority			= ThreadPriority.Normal;
		m_evt_handler.Name	= "Notify thread for " + session_name;
		m_evt_handler.Start();
	}

	/// <summary>
	/// Teardown order matters: the notify thread calls SetNotifyWindow(0) on m_session after its
	/// message loop ends. The window is therefore closed and the thread joined before the session
	/// and server are released.
	/// </summary>
	private void destroyit()
	{
		if( m_evt_handler != null )
		{
			// the thread's message loop ends only when its window closes: wait until it has made one
			m_evt_window_created.WaitOne();
			if( m_evt_window != null )
			{
				// Close has to run on the window's own thread, so it is marshalled with Invoke;
				// closing the main form ends Application.Run in evt_thread.
				m_evt_window.Invoke( new MethodInvoker( m_evt_window.Close ) );
				m_evt_window	= null;
			}

			m_evt_handler.Join();
			m_evt_handler	= null;
		}

		if( m_hist != null )
		{
			try
			{
				m_hist.ClearRange();
				// Errors from clearing or releasing the history session are swallowed so the
				// remaining teardown still runs.
				Marshal.ReleaseComObject( m_hist );					
			}
			catch( Exception )
			{}
			m_hist				= null;
		}

		if( m_addressbook != null )
		{
			foreach( IDisposable bmi in m_addressbook )
			{
				if( bmi != null )
					bmi.Dispose();
			}
			m_addressbook		= null;
		}

		unsafe
		{
			if( m_mem_buffer != null )
			{
				Module1.qualeliaPdaPIUnmapView( m_mem_buffer );
				m_mem_buffer	= null;
			}
		}

		if( m_session != null )
		{
			Marshal.ReleaseComObject( m_session );
			m_session	= null;
		}

		if( m_server != null )
		{
			Marshal.ReleaseComObject( m_server );
			m_server	= null;
		}

		m_start_rendezvous.Close();
		m_evt_window_created.Close();
	}

	/// <summary>
	/// Does nothing when the address book is null or empty. Otherwise it resets the frame counters
	/// and builds one online name per block, joined by newlines with the trailing newline removed.
	/// It then replaces the server range with that list and starts the window's polling; a nonzero
	/// AddRange code throws with that code.
	/// </summary>
	public void StartHistoryQuery()
	{
		if( m_addressbook	!= null && m_addressbook.Count != 0 )
		{
			m_received_frames	= 0;
			m_start			= -1;
			m_start_tmp		= -1;
			m_frames_in_hist_query			= 0;

			StringBuilder	strbuilder		= new StringBuilder();
			foreach( HistoryBlock bmi in m_addressbook )
			{
				strbuilder.Append( bmi.variable.GenerateOnlineName() );
				strbuilder.Append( "\n" );
			}
			strbuilder.Remove( strbuilder.Length - 1, 1 );
			String variables = strbuilder.ToString();

			m_hist.ClearRange();

			Thread.Sleep( 1000 );

			AppLog.LogInfo( "Adding variables to historical data session" );
			// add range
			int ret_code				 = m_hist.AddRange( variables );
			if( ret_code != 0 )
				throw new System.Exception( ResourceText.GetFormatted1( "OpenPcsFailedToAddFullRange", ret_code ) );

			Thread.Sleep( 1000 );

			// implies GetRange
			m_evt_window.historyQuery = variables;
			// BeginAcquisition invokes itself onto the window thread, so the timer is created and
			// ticks on the notify thread.
			m_evt_window.BeginAcquisition();
		}
	}

	/// <summary>
	/// Elapsed ticks are frame_ticks × frames − m_start + m_start_tmp, read under m_lock. For
	/// example, 10 ticks per frame, 5 frames, m_start 100 and m_start_tmp 120 give 50 − 100 + 120 =
	/// 70 ticks. The result is zero while no frame has been counted.
	/// </summary>
	public TimeSpan GetElapsed()
	{
		using( LockScope lck = new LockScope( m_lock ) )
		{
			if( m_frames_in_hist_query <= 0 )
				return TimeSpan.FromTicks( 0 );
			return TimeSpan.FromTicks(
				(Int64)m_frame_ticks * m_frames_in_hist_query -
				m_start + m_start_tmp );
		}
	}

	#region internal members
	/// <summary>
	/// Maps an ever-growing frame number onto the ring of m_memlimit records and writes the wrapped
	/// index back through frame. For example, limit 1000 and frame 2503 give record 503 at
	/// m_mem_buffer + 503 × m_statusdatalen.
	/// </summary>
	unsafe internal Byte* GetRecordAddress( ref Int32 frame )
	{
		Int32 mapped_frame		= frame % m_memlimit;
		frame	                = mapped_frame;

		return m_mem_buffer + m_statusdatalen * mapped_frame;
	}
	#endregion

	#region private helpers
	/// <summary>
	/// Body of the STA notify thread: it registers the window handle with the session, signals
	/// m_evt_window_created and pumps messages until the window closes. It then unregisters the
	/// handle and disposes the window.
	/// </summary>
	private void evt_thread()
	{
		AppLog.LogInfo( "Creating notification window" );
		m_evt_window			= new NotificationWindow( this );
		m_session.SetNotifyWindow( (Int32) m_evt_window.Handle );
		m_evt_window_created.Set();
		Application.Run( m_evt_window );
		
		m_session.SetNotifyWindow( 0 );

		IDisposable window = m_evt_window;
		if( window != null )
			window.Dispose();
		AppLog.LogInfo( "Notification window has been closed" );
	}

	private void acquisition_ready()
	{
		m_start_rendezvous.Set();
	}
	private Boolean is_variable_rerecorded( UInt16 type )
	{
		return	type == 23 ||
                type == 27 ||
				type == 30 ||
				type == 33;
	}

	// recursive worker function for creating the tree of blocks              
	private COpenPcsBlock create_symbol_object( String name,
												List<COpenPcsBlock> list,
												Boolean is_root )
	{
		// Walks the dotted name one segment at a time, reusing a block of that name in the current
		// list or adding a new one, then descends into its Blocks. New blocks get image index 5
		// when is_root is set; otherwise they get 0 for the first segment and 1 below it. For
		// example, "A.B" non-root creates A with 0 and B with 1. Returns the block for the last
		// segment.
		String[] split_names = name.Split( '.' );
		COpenPcsBlock previous_entry	= null;
		for( Int32 cur_index = 0; cur_index < split_names.Length; cur_index++ )
		{
			String cur_name = split_names[cur_index];
			COpenPcsBlock lookup_entry = null;
			foreach( COpenPcsBlock block in list )
				if( block.Name == cur_name )
				{
					lookup_entry = block;
					break;
				}

			if( lookup_entry == null )
			{
				lookup_entry	= new COpenPcsBlock( previous_entry, cur_name,
													( is_root ? 5 : previous_entry == null ? 0 : 1 ) );
				list.Add( lookup_entry );
			}
			previous_entry	= lookup_entry;
			list			= lookup_entry.Blocks;
		}
		return previous_entry;
	}

	// write a block and its subtree to the configuration file
	private void write_tree( COpenPcsBlock block, System.IO.StreamWriter stream, Int32 level )
	{
		// Each block line is indented with tabs by its depth and lists name, image index, variable
		// count and child count. Its variables follow at the same indent, then each child one
		// level deeper.
		String indent	= new String( '\t', level );
		stream.WriteLine( "{0}{1}\t{2}\t{3}\t{4}",
			indent, block.Name, block.ImageIndex, block.Variables.Count, block.Blocks.Count );

		foreach( COpenPcsVar var in block.Variables )
		{
			stream.WriteLine( "{0}\t{1}\t{2}", indent, var.Name, var.VarType );
		}

		foreach( COpenPcsBlock child in block.Blocks )
		{
			write_tree( child, stream, level + 1 );
		}
	}

	#endregion

	#region private members
	private Object m_data_lock;
	private AutoResetEvent  m_start_rendezvous;
	private PadtOnlineServerLib.IPadtOnlineHistStatusSession m_hist;

	private List<HistoryBlock> m_addressbook;
	private unsafe Byte* m_mem_buffer;
	private Int32 m_datasize;
	private Int32 m_statusdatalen;
	private Int32 m_frame_ticks;
	private Int32 m_memlimit;
	private Int32 m_received_frames;

	private Int64 m_start;
	private Int64 m_start_tmp;
	private Int32 m_frames_in_hist_query;
	private Object m_lock;

	#endregion

	/// <summary>
	/// Hidden form that lives on the notify thread and receives the server's notification messages.
	/// clear_pending marks one GetRange request in flight; it is cleared when the query finishes,
	/// when the request fails, or on a CRD change.
	/// </summary>
	private class NotificationWindow : Form
	{
		public NotificationWindow( PcsOnlineSession cs )
		{
			try
			{
				m_session							= cs;
				this.ShowInTaskbar					= false;
			}
			catch( Exception )
			{
				Dispose(true);
				throw;
			}
		}

		public void BeginAcquisition()
		{
			if( InvokeRequired )
			{
				Invoke( new MethodInvoker( BeginAcquisition ) );
			}
			else
			{
				AppLog.LogInfo( "Starting acquisition" );

				// The first tick is called directly. It disables the timer and enables it again at
				// its end, so that call also starts the 500 ms polling.
				m_timer = new System.Windows.Forms.Timer();
				m_timer.Interval = 500;
				m_timer.Tick += new EventHandler( this.update_timer_tick );

				update_timer_tick( m_timer, EventArgs.Empty );
			}
		}

		public String historyQuery;

		protected override void WndProc( ref Message m )
		{
			// Unknown offsets, including negative ones from ordinary window messages, fall through
			// to base.WndProc; handled ones return a Result of 1.
			switch( m.Msg - PADT_ONLINE_SERVER_NOTIFY_MESSAGE )
			{
				case PADT_ONLINE_SERVER_NOTIFY_STATUS_DATA:
					AppLog.LogInfo( "Received notification: PADT_ONLINE_SERVER_NOTIFY_NEW_STATUS_DATA" );
					m.Result = (IntPtr)1;
					return;
				case PADT_ONLINE_SERVER_NOTIFY_RELATIVE_POSITION:
					m.Result = (IntPtr)1;
					return;
				case PADT_ONLINE_SERVER_NOTIFY_CRD_CHANGE:
					AppLog.LogInfo( "Received notification: PADT_ONLINE_SERVER_NOTIFY_CRD_CHANGE" );
					clear_pending = false;
					m.Result = (IntPtr)1;
					return;
				case PADT_ONLINE_SERVER_NOTIFY_LOST_CONNECTION:
					AppLog.LogInfo( "Received notification: PADT_ONLINE_SERVER_NOTIFY_CONNECTION_INTERRUPTED" );
					m.Result = (IntPtr)1;
					return;
				case PADT_ONLINE_SERVER_NOTIFY_HIST_QUERY_FINISHED:
					hist_query_finished();
					m.Result = (IntPtr)1;
					return;
				case PADT_ONLINE_SERVER_NOTIFY_VARTAB_UPLOAD_FINISHED:
					AppLog.LogInfo( "Received notification: PADT_ONLINE_SERVER_NOTIFY_VARTAB_UPLOAD_FINISHED" );
					m_session.acquisition_ready();
					m.Result = (IntPtr)1;
					return;
			}
			base.WndProc (ref m);
		}

		protected override void OnVisibleChanged( EventArgs e)
		{
			base.OnVisibleChanged ( e );
			// Application.Run shows the form, so it is hidden again at once.
			if( Visible )
				Visible = false;
		}

		protected override void OnClosing( System.ComponentModel.CancelEventArgs e)
		{
			if( m_timer != null )
			{
				m_timer.Tick -= new EventHandler(update_timer_tick);
				IDisposable dispose_item = m_timer;
				if( dispose_item != null )
					dispose_item.Dispose();
				m_timer = null;
			}
		}

		private void update_timer_tick(object sender, EventArgs e)
		{
			if( m_timer != null )
			{
				m_timer.Enabled = false;
				try
				{
					if( !clear_pending )
					{
						clear_pending		= true;

						// Each request uses a new range index, and hist_query_finished passes that
						// same index to GetData.
						Int32 retcode		= m_session.m_hist.GetRange(
							++m_range_index, historyQuery ); 
						if( retcode != 0 )
						{
							clear_pending	= false;
							AppLog.LogError( "Historical data GetRange returned errorcode " + retcode.ToString() );
						}
					}
				}
				catch( Exception ef )
				{
					clear_pending			= false;
					AppLog.LogError( "Error retrieving historical data: " + ef.Message );
				}
				m_timer.Enabled				= true;
			}
		}

		private void hist_query_finished()
		{
			Object retvalue = null;
			Int32 retcode;
			// A finished notification is acted on only while a request is pending. clear_pending
			// is cleared afterwards even if GetData fails, so the next tick can issue a new
			// request.
			if( clear_pending )
			{
				try
				{
					retcode		=  m_session.m_hist.GetData( 
						m_range_index, out retvalue );

					Byte[] arr	= retvalue as Byte[];
					if( retcode != 0 )
						AppLog.LogError( "Historical data GetData returned errorcode " + retcode.ToString() );
					else if( arr == null )
						AppLog.LogError( "Historical data GetData returned NULL" );
					else
						m_session.ProcessHistoryData( arr );
				}
				catch( Exception ex )
				{
					AppLog.LogError( "Historical data GetData has thrown an exception: " + ex.Message );
				}
				clear_pending = false;
			}
			else
			{
				AppLog.LogInfo( "Received PADT_ONLINE_SERVER_NOTIFY_HIST_QUERY_FINISHED when no transaction was busy!" );
			}
		}

		private PcsOnlineSession m_session;
		private Int32 m_range_index;
		private Boolean clear_pending;
		private System.Windows.Forms.Timer m_timer;
	}

	#region IDisposable member

	protected virtual void Dispose9(Boolean disposing) 
	{
		if (disposing)
		{
			destroyit();
		}
	}

	public void Dispose() 
	{
		Dispose9(true);
		System.GC.SuppressFinalize(this);
	}
	#endregion
}
#endregion

/// <summary>
/// Owns a native buffer of byteLength bytes allocated at construction. Dispose releases it through
/// Module1.qualeliaPdaPIUnmapView; without Dispose nothing is freed.
/// </summary>
internal class HistoryBlock : IDisposable
{
	public HistoryVariable variable;
	public Int32 channelIndex;
	public Int32 byteLength;
	public Int32 sampleRate;
	public Int64 startTime;
	public Int64 endTime;
	public Int32 cursor;
	public Int32 flags;
	public unsafe Byte* nativeBuffer;

	public unsafe HistoryBlock( HistoryVariable variable, Int32 channelIndex, Int32 byteLength, Int32 sampleRate )
	{
		this.variable		= variable;
		this.channelIndex	= channelIndex;
		this.byteLength		= byteLength;
		this.sampleRate		= sampleRate;
		this.nativeBuffer	= Module1.qualeliaPdaPIAlloc((UInt32)byteLength);
	}

	private unsafe void free_buffer()
	{
		Module1.qualeliaPdaPIUnmapView( nativeBuffer );
	}

	protected virtual void Dispose6( Boolean disposing )
	{
		if( disposing )
			free_buffer();
	}

	public void Dispose()
	{
		Dispose6( true );
		System.GC.SuppressFinalize( this );
	}
}

internal partial class PadtOnlineFacade
{
	private PcsOnlineSession	session;
	private Stopwatch			check_list;
	
	public PadtOnlineFacade()
	{
	}

	public Boolean TryRead( IoConfig boards, ChannelList channels )
	{
		PcsOnlineSession tmp = session;
		if( tmp != null )
			return tmp.TryRead( boards, channels );
		return false;
	}

	public void StartHistory()
	{
		PcsOnlineSession tmp = session;
		if( tmp != null )
			tmp.StartHistoryQuery();
	}

	/// <summary>
	/// Watchdog on the receive path: any nonzero result resets the stopwatch, while zero results
	/// start it. Once zeros have lasted over 30 s an exception is thrown; for example, no data for
	/// 31 s throws on the next empty read.
	/// </summary>
	public unsafe Int32 ReceiveData( Byte* buffer, Int32 size )
	{
		Int32 retval			= session.ReceiveData( buffer, size );
		if( retval != 0 )
		{
			check_list.Reset();
		}
		else
		{
			if( !check_list.IsRunning )
				check_list.Start();
			else
			{
				if ( check_list.Elapsed.TotalSeconds > 30 )
					throw new Exception( ResourceText.GetString( "OpenPcsOnlineServerNotResponding" ) );
			}
		}

		return retval;
	}

	public TimeSpan GetElapsed()
	{
		PcsOnlineSession tmp = session;

		return tmp != null ? tmp.GetElapsed() : TimeSpan.FromTicks(0);
	}

	public void Disconnect()
	{
		PcsOnlineSession tmp = session;
		if( tmp != null )
		{
			((IDisposable)tmp).Dispose();
			session = null;
		}
	}

	/// <summary>
	/// Enumerates connection names until an empty or null name; on error it logs and returns the
	/// names gathered so far.
	/// </summary>
	public String[] ListSessions()
	{
		List<String>	conenctions = new List<String>();
		try
		{
			PadtOnlineServerLib.IPadtOnlineServer server =
				new PadtOnlineServerLib.PadtOnlineServerClass();
		
			String connection_name = server.GetFirstConnectionName();
		
			while( !String.IsNullOrEmpty( connection_name ) )
			{
				conenctions.Add( connection_name );
				connection_name = server.GetNextConnectionName();
			}
			Marshal.ReleaseComObject( server );
		}
		catch( Exception e )
		{
			AppLog.LogError( "Error retrieving sessions: {0}", e.Message );
		}

		return conenctions.ToArray();
	}

	/// <summary>
	/// Returns an empty string on success or the exception message on failure; the temporary
	/// session is disposed when the using block ends either way.
	/// </summary>
	public String CreateAddressBook( String sessionname, 
									Boolean update_config )
	{
		try
		{
			String configpath	=
				AppPaths.GetConfigurationFile( Path.Combine( "OpenPCS", "addressbook.adr" ) );

			AppLog.LogInfo( "Creating addressbook {0}", configpath );
			using( PcsOnlineSession bind_to_index_share		= new PcsOnlineSession( sessionname ) )
			{
				bind_to_index_share.createnew_fvariable_set( configpath, update_config );

				AppLog.LogInfo( "Successfully created addressbook {0}", configpath );

				return "";
			}
		}
		catch ( Exception ec )
		{
			AppLog.LogError( ec.Message );
			return ec.Message;
		}
	}
}
