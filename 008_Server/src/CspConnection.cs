/*
 * Manages one TCP connection to a host on port 2222. Connect opens the socket, turns on TCP
 * NoDelay and runs a handshake that stores the session id from the reply. IsConnected only tests
 * whether a socket object exists, so any failure in Connect closes and clears the socket.
 * Disconnect closes and clears it, logging rather than throwing on errors.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

public class CspConnection
{
	protected System.Net.Sockets.Socket socket;
	protected ushort Port;
	protected string lastErrorText;
	protected uint SessionId;
	protected int referenceCount;
	protected object syncLock;
	protected Dictionary<int, Plc5ErrorInfo> pendingRequests;
	protected ManualResetEvent readyEvent;
	protected string host;

	public CspConnection(String name)
	{
		this.host = name;
		this.lastErrorText = "";
		this.Port = 0;
		this.syncLock = new object();
		this.pendingRequests = new Dictionary<int, Plc5ErrorInfo>();
		// Created signaled, so waits on it pass until it is reset.
		this.readyEvent = new ManualResetEvent(true);
	}

	public bool IsConnected
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return this.socket != null; }
	}

	public string LastErrorText
	{
		get { return this.lastErrorText; }
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool Connect()
	{
		if (this.socket != null)
		{
			return true;
		}
		try
		{
			// The socket is stored before connecting so the catch block can close it if Connect or
			// Handshake throws.
			Socket newSocket = (this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp));
			newSocket.Connect(this.host, 2222);
			this.socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, 1);
			this.Handshake();
		}
		catch (Exception ex)
		{
			AppLog.LogError("Error connecting to {0}: {1}", this.host, ex.Message);
			this.lastErrorText = ex.Message;
			if (this.socket != null)
			{
				try
				{
					this.socket.Close();
				}
				catch (Exception)
				{
				}
			}
			this.socket = null;
		}
		// True only when connecting and the handshake both succeeded.
		return this.socket != null;
	}

	public void Disconnect()
	{
		try
		{
			this.socket.Close();
			this.socket = null;
		}
		catch (Exception ex)
		{
			AppLog.LogError("Error closing socket to {0}: {1}", this.host, ex.Message);
			this.socket = null;
		}
	}

	protected void Handshake()
	{
		byte[] request = new byte[28];
		request[0] = 1;
		request[1] = 1;
		request[13] = 4;
		request[15] = 5;
		this.socket.Send(request, 28, SocketFlags.None);
		// The 2000 ms timeout stays on the socket for later receives too.
		this.socket.ReceiveTimeout = 2000;
		byte[] response = new byte[256];
		// A reply shorter than 28 bytes, or one whose first byte isn't 2, throws and makes Connect
		// fail.
		if (this.socket.Receive(response) < 28)
		{
			throw new Exception("Unexpected CSP message size");
		}
		if (response[0] != 2)
		{
			throw new Exception("Unexpected CSP message");
		}
		// Bytes 4 to 7 of the reply, read in machine byte order by BitConverter.
		this.SessionId = BitConverter.ToUInt32(response, 4);
	}

	protected class PendingSend
	{
		public PendingSend(byte[] payload, Socket connection)
		{
			this.Connection = connection;
			this.Payload = payload;
		}

		public Socket Connection;

		public byte[] Payload;
	}
}
