// Stand-in for the contract of the video capture server (qualeliaCapture), a separate product that is not here.
// It holds only what the acquisition server calls: the capture server interface and its error callback
// (the defaults, qualelia.Capture.CaptureServerDefaults, live in qualelia.IoConfiguration).
using System;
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

}
