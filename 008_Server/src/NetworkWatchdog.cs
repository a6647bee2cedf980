/*
 * Sends a watchdog payload every CycleTime seconds on a background thread, over TCP or UDP as the
 * current TcpWatchdogSettings say, and keeps a status text for display. SetConfig restarts the
 * thread only when the settings change, and StopWatchdog ends any running thread before a new one
 * is started. In TCP active mode the thread connects to the configured address; in passive mode it
 * listens, and OnAccept adds each incoming client to sockets under syncLock. Each cycle the
 * payload goes to every socket in that list, and failing ones are closed and removed.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using qualelia.Logging;
using qualelia.Utility;

internal partial class NetworkWatchdog
{
	protected TcpWatchdogSettings config;

	/// <summary>
	/// Code page 1252 encoder, created once and kept for the lifetime of the watchdog.
	/// </summary>
	protected Encoder encoder;

	protected string statusText;

	protected object syncLock;

	protected static int Attempts = 0;

	protected Thread watchdogThread;

	protected AutoResetEvent wakeEvent;

	protected bool stopRequested;

	protected Socket activeSocket;

	protected ArrayList sockets;

	public NetworkWatchdog()
	{
		stopRequested = false;
		watchdogThread = null;
		wakeEvent = new AutoResetEvent(initialState: false);
		syncLock = new object();
		sockets = new ArrayList();
		activeSocket = null;
		statusText = ResourceText.GetString("TextFileStopped");
		Encoding encoding = Encoding.GetEncoding(1252);
		encoder = encoding.GetEncoder();
	}

	public void SetConfig(TcpWatchdogSettings newConfig)
	{
		// The UDP loop only sends to the configured address, so the settings are marked as the
		// active, sending node.
		if (newConfig.Udp)
		{
			newConfig.ActiveNode = true;
		}
		TcpWatchdogSettings current = config;
		// Equal settings leave a running thread untouched. Otherwise the old thread is stopped
		// before the new config is stored, so this method never swaps the config under a running
		// loop.
		if (current == null || !current.IsEqualTo(newConfig))
		{
			StopWatchdog();
			config = newConfig;
			if (newConfig.Enabled)
			{
				StartWatchdog();
			}
		}
	}

	public void StopWatchdog()
	{
		if (watchdogThread != null)
		{
			try
			{
				stopRequested = true;
				wakeEvent.Set();
				TimeSpan timeout = TimeSpan.FromSeconds(10.0);
				// A thread still running after ten seconds can be sitting in a blocking socket
				// call. Closing the active socket and every client socket makes such calls throw,
				// after which Join waits without a limit.
				if (!watchdogThread.Join(timeout))
				{
					Socket blockedSocket = activeSocket;
					if (blockedSocket != null)
					{
						blockedSocket.Close();
					}
					using (new LockScope(syncLock))
					{
						foreach (Socket client in sockets.ToArray())
						{
							client.Close();
						}
					}
					watchdogThread.Join();
				}
			}
			catch (Exception ex)
			{
				qualeliaLogger.DebugFormat("Error occurred when stopping TCP/IP watchdog : {0}", ex.ToString());
			}
			watchdogThread = null;
		}
		activeSocket = null;
		sockets.Clear();
	}

	public string StatusText => statusText;

	protected void StartWatchdog()
	{
		stopRequested = false;
		if (config.Udp)
		{
			Thread thread = new Thread(RunUdpWatchdog);
			watchdogThread = thread;
			thread.Name = "UDP watchdog thread";
		}
		else
		{
			Thread thread2 = new Thread(RunTcpWatchdog);
			watchdogThread = thread2;
			thread2.Name = "TCP/IP watchdog thread";
		}
		watchdogThread.ApartmentState = ApartmentState.MTA;
		watchdogThread.IsBackground = true;
		watchdogThread.Start();
	}

	protected void RunTcpWatchdog()
	{
		LockScope scope = null;
		Exception ex = null;
		byte[] buffer = new byte[65536];
		bool connected = false;
		activeSocket = null;
		HiResTimer hiResTimer = new HiResTimer();
		while (!stopRequested)
		{
			hiResTimer.Start();
			if (!connected || activeSocket == null)
			{
				try
				{
					if (activeSocket == null)
					{
						activeSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					}
					TcpWatchdogSettings current = config;
					// Active mode connects out and treats the connected socket as its only client.
					// Passive mode binds, listens and arms BeginAccept, and sending starts only
					// once OnAccept has added a client.
					if (current.ActiveNode)
					{
						activeSocket.Connect(current.Address, current.PortNr);
						activeSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, 1);
						connected = true;
						sockets.Add(activeSocket);
						statusText = ResourceText.GetFormatted1("TcpIpConnected", config.Address);
						qualeliaLogger.DebugFormat("Connected TCP/IP watchdog to {0}", config.Address);
					}
					else
					{
						activeSocket.Bind(new IPEndPoint(IPAddress.Any, current.PortNr));
						activeSocket.Listen(10);
						qualeliaLogger.DebugFormat("TCP/IP watchdog listening on port {0}", config.PortNr);
						activeSocket.BeginAccept(OnAccept, activeSocket);
						connected = true;
						statusText = ResourceText.GetString("TcpIpListening");
					}
				}
				catch (Exception connectError)
				{
					ex = connectError;
					qualeliaLogger.DebugFormat("Error connecting TCP/IP watchdog : {0}", ex.Message);
					statusText = ResourceText.GetFormatted1("Error", ex.Message);
				}
			}
			bool reconnect = false;
			if (connected && sockets.Count > 0)
			{
				byte[] payload;
				if (config.Binary)
				{
					payload = BuildBinaryPayload();
				}
				else
				{
					payload = BuildTextPayload();
				}
				LockScope newScope = new LockScope(syncLock);
				try
				{
					scope = newScope;
					// Walking the list from the end lets RemoveAt drop a failed socket without
					// shifting entries not yet visited.
					for (int index = sockets.Count - 1; index >= 0; index--)
					{
						Socket socket = (Socket)sockets[index];
						try
						{
							// The lock is not held during Send and Receive, so OnAccept can add
							// clients while a slow peer is served; it is taken again only to
							// change the list.
							scope.Exit();
							socket.Send(payload);
							// Whatever the peer sends is read and discarded so unread data does
							// not pile up on this socket.
							while (socket.Available > 0)
							{
								socket.Receive(buffer);
							}
						}
						catch (Exception sendError)
						{
							ex = sendError;
							qualeliaLogger.DebugFormat("Error sending TCP/IP watchdog : {0} --> Disconnecting", ex.Message);
							scope.Enter();
							sockets.RemoveAt(index);
							// In active mode the broken socket was the only one, so the loop
							// clears it and sets reconnect, which skips the cycle wait and
							// reconnects at once. In passive mode only the status text is
							// refreshed.
							if (config.ActiveNode)
							{
								activeSocket = null;
								connected = false;
								reconnect = true;
								statusText = ResourceText.GetFormatted1("Error", ex.Message);
							}
							else
							{
								UpdateTcpStatus();
							}
							scope.Exit();
							try
							{
								socket.Shutdown(SocketShutdown.Both);
							}
							catch (Exception)
							{
							}
							socket.Close(2);
							scope.Enter();
						}
					}
				}
				finally
				{
					if (scope != null)
					{
						scope.Dispose();
					}
				}
			}
			hiResTimer.Stop();
			TimeSpan elapsedTimeSpan = hiResTimer.ElapsedTimeSpan;
			// Example: CycleTime 0.5 gives 500 ms. A pass that took 120 ms then waits 380 ms, and
			// one that took longer than 500 ms starts the next pass at once.
			double cycleMs = config.CycleTime * 1000.0;
			int waitMs = (int)(cycleMs - elapsedTimeSpan.TotalMilliseconds);
			if (!reconnect && waitMs > 0)
			{
				wakeEvent.WaitOne(waitMs, exitContext: true);
			}
		}
		// Shuts down and closes the listening or connected socket and every client. Errors from
		// Shutdown are ignored so all sockets still get closed.
		if (activeSocket != null)
		{
			try
			{
				if (activeSocket.Connected)
				{
					activeSocket.Shutdown(SocketShutdown.Both);
				}
			}
			catch (Exception)
			{
			}
			activeSocket.Close(2);
			activeSocket = null;
		}
		for (int i = 0; i < sockets.Count; i++)
		{
			Socket socket2 = (Socket)sockets[i];
			try
			{
				if (socket2.Connected)
				{
					socket2.Shutdown(SocketShutdown.Both);
				}
			}
			catch (Exception)
			{
			}
			socket2.Close(2);
		}
		sockets.Clear();
		statusText = ResourceText.GetString("TextFileStopped");
	}

	protected void RunUdpWatchdog()
	{
		UdpClient udpClient = null;
		HiResTimer hiResTimer = new HiResTimer();
		statusText = ResourceText.GetFormatted1("UdpTryConnect", config.Address);
		while (!stopRequested)
		{
			hiResTimer.Start();
			if (udpClient == null)
			{
				try
				{
					TcpWatchdogSettings current = config;
					// Constructing UdpClient with a host and port sets a default remote, so Send
					// needs no endpoint. Creation is retried each cycle while it keeps failing.
					udpClient = new UdpClient(current.Address, current.PortNr);
				}
				catch (Exception ex)
				{
					qualeliaLogger.DebugFormat("Error connecting UDP watchdog : {0}", ex.Message);
					statusText = ResourceText.GetFormatted1("Error", ex.Message);
					udpClient = null;
				}
			}
			if (udpClient != null)
			{
				byte[] payload;
				if (config.Binary)
				{
					payload = BuildBinaryPayload();
				}
				else
				{
					payload = BuildTextPayload();
				}
				try
				{
					udpClient.Send(payload, payload.Length);
					// Status reads connected after any send that did not throw; UDP gives no
					// confirmation that anything received it.
					statusText = ResourceText.GetFormatted1("UdpConnected", config.Address);
					while (udpClient.Available > 0)
					{
						IPEndPoint remoteEP = null;
						udpClient.Receive(ref remoteEP);
					}
				}
				catch (Exception ex2)
				{
					qualeliaLogger.DebugFormat("Error sending UDP watchdog : {0} --> Disconnecting", ex2.Message);
					statusText = ResourceText.GetFormatted1("Error", ex2.Message);
					udpClient.Close();
					udpClient = null;
				}
			}
			hiResTimer.Stop();
			TimeSpan elapsedTimeSpan = hiResTimer.ElapsedTimeSpan;
			double cycleMs = config.CycleTime * 1000.0;
			int waitMs = (int)(cycleMs - elapsedTimeSpan.TotalMilliseconds);
			if (waitMs > 0)
			{
				wakeEvent.WaitOne(waitMs, exitContext: true);
			}
		}
		if (udpClient != null)
		{
			udpClient.Close();
		}
		statusText = ResourceText.GetString("TextFileStopped");
	}

	protected byte[] BuildPayload()
	{
		if (config.Binary)
		{
			return BuildBinaryPayload();
		}
		return BuildTextPayload();
	}

	protected void OnAccept(IAsyncResult result)
	{
		LockScope scope = null;
		Socket listener = (Socket)result.AsyncState;
		try
		{
			Socket client = listener.EndAccept(result);
			if (stopRequested)
			{
				try
				{
					client.Shutdown(SocketShutdown.Both);
				}
				catch (Exception)
				{
				}
				client.Close(2);
				return;
			}
			LockScope newScope = new LockScope(syncLock);
			try
			{
				scope = newScope;
				qualeliaLogger.DebugFormat("TCP/IP watchdog connected to {0}", client.RemoteEndPoint.ToString());
				client.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, 1);
				sockets.Add(client);
				UpdateTcpStatus();
				// Accepting is re-armed only while this listener is still the current socket.
				// wakeEvent lets the loop send to the new client without waiting out the cycle.
				if (activeSocket == listener)
				{
					listener.BeginAccept(OnAccept, listener);
				}
				wakeEvent.Set();
			}
			finally
			{
				if (scope != null)
				{
					scope.Dispose();
				}
			}
		}
		catch (SocketException ex)
		{
			qualeliaLogger.DebugFormat("TCP/IP watchdog : socket exception on accept : {0}", ex.Message);
			if (activeSocket == listener)
			{
				listener.Close();
				activeSocket = null;
			}
		}
		catch (Exception)
		{
		}
	}

	protected void UpdateTcpStatus()
	{
		LockScope scope = null;
		// Only passive mode lists clients; in active mode the status set by the loop stays
		// unchanged.
		if (!config.ActiveNode)
		{
			LockScope newScope = new LockScope(syncLock);
			try
			{
				scope = newScope;
				if (sockets.Count == 0)
				{
					statusText = ResourceText.GetString("TcpIpListening");
					return;
				}
				StringBuilder stringBuilder = new StringBuilder();
				for (int index = 0; index < sockets.Count; index++)
				{
					IPEndPoint iPEndPoint = (IPEndPoint)((Socket)sockets[index]).RemoteEndPoint;
					stringBuilder.AppendLine(ResourceText.GetFormatted1("TcpIpConnected", iPEndPoint.Address));
				}
				statusText = stringBuilder.ToString();
			}
			finally
			{
				if (scope != null)
				{
					scope.Dispose();
				}
			}
		}
	}
}
