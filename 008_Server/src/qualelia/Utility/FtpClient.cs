// FTP client of the server (XPact project configuration files on the DAQ server), over System.Net.FtpWebRequest.
using System;
using System.IO;
using System.Net;

namespace qualelia.Utility
{
	internal class FtpClient
	{
		public class FtpException : Exception
		{
			public FtpException(string message)
				: base(message)
			{
			}

			public FtpException(string message, Exception inner)
				: base(message, inner)
			{
			}
		}

		public delegate void DebugMessageHandler(string message);

		public event DebugMessageHandler DebugMessageEvent;

		/// <summary>
		/// Debug passes messages to DebugMessageEvent only while this is true and a handler is
		/// attached.
		/// </summary>
		public bool VerboseDebugging;

		public string RemotePath = string.Empty;

		private readonly string host;
		private readonly NetworkCredential credentials;
		/// <summary>
		/// Set by a successful Login and cleared by Close; Download and Upload call Login first
		/// while it is false.
		/// </summary>
		private bool loggedIn;

		public FtpClient(string host, string user, string password)
		{
			this.host = host;
			credentials = new NetworkCredential(user, password);
		}

		private void Debug(string message)
		{
			DebugMessageHandler handler = DebugMessageEvent;
			if (handler != null && VerboseDebugging)
			{
				handler(message);
			}
		}

		private FtpWebRequest Request(string fileName, string method)
		{
			string path = RemotePath.Trim('/');
			string uri = "ftp://" + host + "/" + (path.Length > 0 ? path + "/" : string.Empty) + fileName;
			FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
			request.Method = method;
			request.Credentials = credentials;
			// Binary mode sends the file bytes as they are, without FTP ASCII line-ending
			// conversion.
			request.UseBinary = true;
			Debug(method + " " + uri);
			return request;
		}

		/// <summary>Checks that the server accepts the account (lists the remote folder).</summary>
		public void Login()
		{
			try
			{
				// The listing itself is discarded; only a response without a WebException counts.
				using (WebResponse response = Request(string.Empty, WebRequestMethods.Ftp.ListDirectory).GetResponse())
				{
				}
				loggedIn = true;
			}
			catch (WebException ex)
			{
				// Connect and name-resolution failures both become the message "ConnectError";
				// other errors keep the WebException text.
				throw new FtpException(ex.Status == WebExceptionStatus.ConnectFailure || ex.Status == WebExceptionStatus.NameResolutionFailure ? "ConnectError" : ex.Message, ex);
			}
		}

		public void Download(string remoteFile, string localFile)
		{
			if (!loggedIn)
			{
				Login();
			}
			try
			{
				using (WebResponse response = Request(remoteFile, WebRequestMethods.Ftp.DownloadFile).GetResponse())
				using (Stream source = response.GetResponseStream())
				using (FileStream target = File.Create(localFile))
				{
					source.CopyTo(target);
				}
			}
			catch (WebException ex)
			{
				throw new FtpException(ex.Message, ex);
			}
		}

		public void Upload(string localFile, string remoteFile, bool resume)
		{
			if (!loggedIn)
			{
				Login();
			}
			try
			{
				// With resume the local file, read from its start, is appended to the remote file
				// instead of replacing it.
				FtpWebRequest request = Request(remoteFile, resume ? WebRequestMethods.Ftp.AppendFile : WebRequestMethods.Ftp.UploadFile);
				using (Stream target = request.GetRequestStream())
				using (FileStream source = File.OpenRead(localFile))
				{
					source.CopyTo(target);
				}
				// The server's reply to the upload is only read once the request stream is closed,
				// so upload errors can surface here.
				using (WebResponse response = request.GetResponse())
				{
				}
			}
			catch (WebException ex)
			{
				throw new FtpException(ex.Message, ex);
			}
		}

		public void Close()
		{
			// No connection is held open, so Close only makes the next transfer repeat Login.
			loggedIn = false;
		}
	}
}
