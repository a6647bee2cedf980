// The rest of the camera (qualeliaCapture-CAM) connection: its requests and the thread that sends them. The
// CAM server is a separate product that is not here; the connection speaks its framing (a 4-byte length before
// each message) to whatever server the configuration names.
using System;
using System.Net.Sockets;
using System.Text;
using qualelia.Logging;

/// <summary>What the server asks of a camera (qualeliaCapture-CAM) module of the IO configuration.</summary>
internal static class CaptureDeviceItems
{
	/// <summary>The module's signal links (the camera channels are in the first link's analog signals).</summary>
	public static SignalLink[] GetChannels(this VideoServerConnection device)
	{
		return device.Links;
	}

	/// <summary>The number of analog or digital signals of the module (all, or only the active ones).</summary>
	public static int CountSignals(this VideoServerConnection device, ItemFilter filter, bool all)
	{
		int count = 0;
		foreach (SignalLink link in device.Links)
		{
			SignalBase[] signals = filter == ItemFilter.Digital ? link.Digital : link.Analog;
			if (signals == null)
			{
				continue;
			}
			foreach (SignalBase signal in signals)
			{
				if (signal != null && (all || signal.Active))
				{
					count++;
				}
			}
		}
		return count;
	}

	public static bool IsCameraDevice(this ModuleBase module)
	{
		return module is VideoServerConnection;
	}
}

internal partial class SequenceRequest
{
	private readonly int pdaPort;
	private readonly long startTime;
	private readonly long stopTime;
	private readonly string filePath;

	/// <summary>A request to protect the video of [t0, t1] for the file, answered through the callback.</summary>
	public SequenceRequest(int pdaPort, long t0, long t1, string filePath, LogHandler callback, object cookie)
	{
		this.pdaPort = pdaPort;
		startTime = t0;
		stopTime = t1;
		this.filePath = filePath;
		this.callback = callback;
		context = cookie;
		sequenceNumber = ++nextSequence;
		payload = Encoding.UTF8.GetBytes(string.Format("PROTECT;{0};{1};{2};{3};{4}", sequenceNumber, pdaPort, t0, t1, filePath));
	}

	/// <summary>Reports the answer (null = no answer) to the requester.</summary>
	public void CallbackDelegate(byte[] answer, int length)
	{
		LogHandler handler = callback;
		if (handler != null)
		{
			handler(answer == null ? unchecked((int)0x80008000) : 0, filePath, context);
		}
	}
}

internal partial class CamConnection
{
	private void Send(byte[] message)
	{
		videoConnectionSocket.Send(BitConverter.GetBytes(message.Length));
		videoConnectionSocket.Send(message);
	}

	private byte[] Receive()
	{
		byte[] header = new byte[4];
		if (videoConnectionSocket.Receive(header) < 4)
		{
			return null;
		}
		int length = BitConverter.ToInt32(header, 0);
		byte[] message = new byte[length];
		int read = 0;
		while (read < length)
		{
			int n = videoConnectionSocket.Receive(message, read, length - read, SocketFlags.None);
			if (n <= 0)
			{
				return null;
			}
			read += n;
		}
		return message;
	}

	private byte[] RequestCameraStatus()
	{
		Send(Encoding.UTF8.GetBytes("STATUS"));
		return Receive();
	}

	/// <summary>Reports the cameras the server announced.</summary>
	private void ProcessCameraStatus(byte[] status, IMessageSink sink)
	{
		string text = Encoding.UTF8.GetString(status);
		if (sink != null)
		{
			sink.AddMessage(qualelia.qualeliaMessageType.Info, ResourceText.GetFormatted1("qualeliaCaptureCAMStatus", text));
		}
	}

	private void SendStreamSetup(bool start, int channel, string address)
	{
		Send(Encoding.UTF8.GetBytes(string.Format("STREAM;{0};{1};{2}", start ? 1 : 0, channel, address)));
	}

	/// <summary>Sends the queued requests one by one and hands each answer to its requester.</summary>
	private void QueuedVideoConnectionThread()
	{
		while (!closeThread)
		{
			queuedCameraRequestsArrived.WaitOne();
			while (!closeThread)
			{
				SequenceRequest request;
				using (new LockScope(queueBlockLock))
				{
					if (queuedRequests.Count == 0)
					{
						break;
					}
					request = queuedRequests.Dequeue();
				}
				byte[] answer = null;
				try
				{
					Send(request.GetPayload());
					answer = Receive();
				}
				catch (Exception ex)
				{
					qualeliaLogger.DebugFormat("qualeliaCapture-CAM request failed : {0}", ex.Message);
				}
				request.CallbackDelegate(answer, answer == null ? 0 : answer.Length);
			}
		}
	}
}
