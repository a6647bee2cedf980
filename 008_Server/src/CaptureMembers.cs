// The rest of the capture server connection (CaptureServerProxy) and of the capture manager: connecting a
// capture server over the remoting transport, starting and stopping it, and the list of connected servers.
using System;
using System.Collections.Generic;
using qualelia.Capture;
using qualelia.Logging;

public partial class CaptureServerProxy
{
	/// <summary>Object URI of a capture server on its host.</summary>
	public const string ObjectUri = "CaptureServer";

	private Guid iXID;
	private string sHostname;
	private int PortNumber;
	private bool m_bStarted;
	private bool m_bDisconnected;
	private CaptureSettings m_arch;
	private ICaptureServer m_chnsrv;

	/// <summary>The recording settings sent to the server at the start.</summary>
	public CaptureSettings Settings
	{
		get { return m_arch; }
		set { m_arch = value; }
	}

	/// <summary>Connects the capture server at host:port; with test, a call checks that it answers.</summary>
	public void Connect(bool test)
	{
		string url = string.Format("tcp://{0}:{1}/{2}", sHostname, PortNumber, ObjectUri);
		m_chnsrv = (ICaptureServer)Activator.GetObject(typeof(ICaptureServer), url);
		if (test)
		{
			string description = m_chnsrv.Description;
		}
		m_bDisconnected = false;
	}

	public bool IsConnected()
	{
		if (m_chnsrv == null || m_bDisconnected)
		{
			return false;
		}
		try
		{
			return m_chnsrv.Guid != Guid.Empty;
		}
		catch (Exception)
		{
			return false;
		}
	}

	public void Reconnect()
	{
		try
		{
			Connect(true);
		}
		catch (Exception ex)
		{
			qualeliaLogger.DebugFormat("Reconnecting qualeliaCapture-HMI server {0} : {1}", sHostname, ex.Message);
		}
	}

	/// <summary>Stops the recording of the server (after an error of the server too).</summary>
	public void StopServer(bool onError)
	{
		ICaptureServer server = m_chnsrv;
		m_bStarted = false;
		if (server != null && !onError)
		{
			try
			{
				server.Disconnect();
			}
			catch (Exception ex)
			{
				qualeliaLogger.DebugFormat("Stopping qualeliaCapture-HMI server {0} : {1}", sHostname, ex.Message);
			}
		}
	}
}

/// <summary>Recording settings of a capture server (XML the server reads).</summary>
[Serializable]
public class CaptureSettings
{
	public string Xml = "<CaptureSettings />";

	public string SaveToXml()
	{
		return Xml;
	}
}

internal partial class CaptureManager
{
	private List<CaptureServerProxy> m_ServerList;

	private partial class ServerProbeContext
	{
		public string errorMessage;
	}
}

internal partial class AnalogSettingsApplier
{
	/// <summary>The settings file of the analog camera inputs, read again when it changes.</summary>
	private System.Xml.XmlDocument settingsDocument;
}

internal static class CameraChannelSettings
{
	/// <summary>The setting a camera channel carries: the camera it records.</summary>
	public static string GetSetting(this CameraChannel channel) { return channel.Camera; }

	public static void SetSetting(this CameraChannel channel, string value) { channel.Camera = value; }
}
