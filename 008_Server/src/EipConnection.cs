/*
 * Wraps one accepted client socket together with a natively allocated session block built from the
 * socket's local IPv4 address. Disconnect shuts the socket down and drops it, and IsConnected
 * reports exactly that.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

internal partial class EipConnection
{
	protected EthernetIpListener owner;

	protected unsafe NativeBlock* nativeBlock;

	protected uint counter;

	protected Socket socket;

	protected static uint DefaultLimit = 100u;

	public unsafe EipConnection(Socket client, EthernetIpListener listener)
	{
		socket = client;
		owner = listener;
		counter = 0u;
		NativeBlock* block = (NativeBlock*)Module1.AllocateBlock(266220u);
		NativeBlock* initialized;
		// If session setup throws, the block is freed before rethrowing so it is not leaked. When
		// AllocateBlock returns null, nativeBlock simply stays null.
		try
		{
			if (block != null)
			{
				initialized = Module1.InitializeSession(block, 0, (uint)((IPEndPoint)client.LocalEndPoint).Address.Address);
			}
			else
			{
				initialized = null;
			}
		}
		catch
		{
			Module1.FreeBlock(block);
			throw;
		}
		nativeBlock = initialized;
	}

	public void Disconnect()
	{
		if (socket != null)
		{
			try
			{
				socket.Shutdown(SocketShutdown.Both);
			}
			catch (Exception ex)
			{
				AppLog.LogError("Disconnecting connection failed : {0}", ex.Message);
			}
			finally
			{
				socket.Close();
			}
			socket = null;
		}
	}

	public bool IsConnected
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			if (socket != null)
			{
				return true;
			}
			return false;
		}
	}
}
