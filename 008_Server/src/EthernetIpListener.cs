/*
 * Runs a TCP server on port 44818, the registered EtherNet/IP port, and services all its clients
 * from one thread. ListenThread loops until Stop sets stopRequested. Under syncLock it accepts
 * pending connections through the nested ListenerSocket, lets each connected EipConnection process
 * data with a shared 64 KB buffer, and drops disconnected ones. It then waits up to 25 ms or until
 * wakeEvent is set. On exit, whether normal or through an exception, it closes the listening
 * socket and disconnects every client.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

internal class EthernetIpListener
{
	private class ListenerSocket
	{
		protected EthernetIpListener owner;

		protected Socket socket;

		protected byte[] buffer;

		protected int retryCount;

		public ListenerSocket(EthernetIpListener listener)
		{
			owner = listener;
			buffer = new byte[65536];
			retryCount = 0;
			TryCreateSocket();
		}

		public void AcceptClients()
		{
			try
			{
				if (socket == null && !TryCreateSocket())
				{
					return;
				}
				// The socket is non-blocking, so Poll with a zero timeout reports a pending
				// connection without waiting, and the loop accepts all queued clients in one pass.
				while (socket.Poll(0, SelectMode.SelectRead))
				{
					Socket client = socket.Accept();
					owner.clients.Add(new EipConnection(client, owner));
					IPEndPoint iPEndPoint = (IPEndPoint)client.RemoteEndPoint;
					AppLog.LogInfo("New client: {0}", iPEndPoint.ToString());
				}
			}
			catch (Exception ex)
			{
				AppLog.LogInfo("Error while retrieving gcnew client socket: {0}", ex.Message);
			}
		}

		public void CloseSocket()
		{
			if (socket != null)
			{
				try
				{
					socket.Close();
					AppLog.LogInfo("Ethernet/IP listening socket closed");
				}
				catch (Exception ex)
				{
					AppLog.LogError("Closing Ethernet/IP listening socket : {0}", ex.Message);
				}
				socket = null;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected bool TryCreateSocket()
		{
			Exception ex = null;
			// Retry throttle: after a failure retryCount is 400 and each call decrements it, so
			// the next 399 calls return false and the 400th tries again, roughly ten seconds at
			// the 25 ms loop period. Starting from 0, the count goes to -1 and creation is
			// attempted at once.
			int remaining = retryCount - 1;
			retryCount = remaining;
			if (remaining > 0)
			{
				return false;
			}
			try
			{
				Socket created = (socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp));
				created.Blocking = false;
				socket.Bind(new IPEndPoint(IPAddress.Any, owner.port));
				socket.Listen(16);
				AppLog.LogInfo("Ethernet/IP listening socket created on port {0}", owner.port.ToString());
				retryCount = 0;
				return true;
			}
			catch (Exception ex2)
			{
				ex = ex2;
				AppLog.LogError("Creating Ethernet/IP listening socket : {0}", ex.Message);
				socket = null;
				retryCount = 400;
				return false;
			}
		}
	}

	private IPAddress localAddress;

	private int port;

	private static uint counter;

	private object syncLock;

	private Thread listenThread;

	private bool stopRequested;

	private ArrayList clients;

	private AutoResetEvent wakeEvent;

	public bool IsRunning
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			if (listenThread != null)
			{
				return true;
			}
			return false;
		}
	}

	public static uint Counter => counter;

	public EthernetIpListener()
	{
		listenThread = null;
		clients = new ArrayList();
		syncLock = new object();
		wakeEvent = new AutoResetEvent(initialState: false);
		port = 44818;
	}

	public void Stop()
	{
		if (listenThread != null)
		{
			AppLog.LogInfo("Stopping listening tcp thread");
			AppLog.LogInfo("Stopping all existing tcp client connections");
			// Setting the flag and signalling wakeEvent ends the current 25 ms wait early; the
			// join then waits at most ten seconds.
			stopRequested = true;
			wakeEvent.Set();
			TimeSpan timeout = TimeSpan.FromSeconds(10.0);
			listenThread.Join(timeout);
			listenThread = null;
		}
		lock (syncLock)
		{
			clients.Clear();
		}
	}

	private void ListenThread()
	{
		LockScope scope = null;
		byte[] buffer = new byte[65536];
		ListenerSocket listener = null;
		try
		{
			listener = new ListenerSocket(this);
			while (!stopRequested)
			{
				try
				{
					scope = new LockScope(syncLock);
					listener.AcceptClients();
					for (int i = 0; i < clients.Count; i++)
					{
						EipConnection connection = (EipConnection)clients[i];
						if (connection.IsConnected)
						{
							connection.Process(buffer);
						}
						else
						{
							connection.Disconnect();
							clients.RemoveAt(i);
							// Stepping back one index keeps the element that RemoveAt shifted into
							// this slot from being skipped.
							i--;
						}
					}
					// Released before the idle wait so other code locking syncLock is not held up
					// for those 25 ms.
					scope.Exit();
					wakeEvent.WaitOne(25, exitContext: true);
				}
				finally
				{
					if (scope != null)
					{
                        scope.Dispose();
					}
				}
			}
			listener.CloseSocket();
			DisconnectAll();
		}
		catch (Exception ex)
		{
			AppLog.LogError("Exception occured in Ethernet IP listen thread : {0}\r\n{1}", ex.Message, ex.StackTrace);
			if (listener != null)
			{
				listener.CloseSocket();
			}
			try
			{
				DisconnectAll();
			}
			catch (Exception ex2)
			{
				AppLog.LogError("Disconnecting Ethernet/IP clients : {0}", ex2.Message);
			}
		}
		AppLog.LogInfo("Ethernet/IP listening thread stopped");
	}

	private void DisconnectAll()
	{
		LockScope scope = new LockScope(syncLock);
		try
		{
			for (int i = 0; i < clients.Count; i++)
			{
				((EipConnection)clients[i]).Disconnect();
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
}
