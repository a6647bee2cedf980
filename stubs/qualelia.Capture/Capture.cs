// Stand-in for the contract of the video capture server (qualeliaCapture), a separate product that is not here.
// It holds only what the acquisition server calls: the capture server interface, its error callback and the
// discovery defaults (the group address comes from the appSetting "CaptureDiscoveryAddress", default this machine).
using System;
using System.Configuration;
using System.Net;
using System.Runtime.Remoting;

namespace qualelia.Capture
{
	/// <summary>Errors a capture server reports back while it records.</summary>
	public interface IErrorReporter
	{
		void ReportException(RemotingException ex);

		void ReportException(OperationException ex);
	}

	/// <summary>A capture server the acquisition server drives.</summary>
	public interface ICaptureServer
	{
		Guid Guid { get; }

		string HostName { get; }

		string Description { get; }

		void Disconnect();

		bool Start(string parameterString, ref string errorMessage, IErrorReporter reporter);
	}

	/// <summary>An error of a capture operation.</summary>
	[Serializable]
	public class OperationException : Exception
	{
		public OperationException(string message)
			: base(message)
		{
		}

		protected OperationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>Discovery settings of capture servers.</summary>
	public static class CaptureServerDefaults
	{
		public static readonly Guid ServerGuid = new Guid("0C2D7A4E-5B1F-4E7A-9C3D-2B8E6F1A4D90");

		public static IPAddress GroupAddress
		{
			get
			{
				string text = ConfigurationManager.AppSettings["CaptureDiscoveryAddress"];
				return string.IsNullOrEmpty(text) ? IPAddress.Loopback : IPAddress.Parse(text);
			}
		}

		public static int GroupServerPort
		{
			get
			{
				string text = ConfigurationManager.AppSettings["CaptureDiscoveryPort"];
				return string.IsNullOrEmpty(text) ? 12801 : int.Parse(text);
			}
		}
	}
}
