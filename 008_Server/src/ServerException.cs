/*
 * Server error whose message is either literal text or text looked up by resource ID. It also
 * carries a Report flag. Message returns the stored text rather than the base message.
 * Serialization writes the text and the flag under fixed keys that the protected constructor reads
 * back, so the two must stay in step.
 */
using qualelia;
using qualelia.Logging;
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

[Serializable]
public class ServerException : ApplicationException
{
	protected string ErrorText;

	protected bool ReportEnabled;

	public override string Message
	{
		get
		{
			return this.ErrorText;
		}
	}

	public bool Report
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return this.ReportEnabled;
		}
	}

	/// <summary>
	/// Reads the same MyMessage and Report keys that GetObjectData writes.
	/// </summary>
	protected ServerException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
		this.ErrorText = info.GetString("MyMessage");
		this.ReportEnabled = info.GetBoolean("Report");
	}

	/// <summary>
	/// Overload resolution picks this constructor when the second argument is a bool. The string is
	/// then used as literal text, not as a resource ID.
	/// </summary>
	public ServerException(string message, [MarshalAs(UnmanagedType.U1)] bool Report)
	{
		this.ErrorText = message;
		this.ReportEnabled = Report;
	}

	/// <summary>
	/// Resource-ID constructors format through ResourceText and always set Report to true. An
	/// unknown ID becomes the format text itself.
	/// </summary>
	public ServerException(string errorID, params object[] args)
	{
		this.ErrorText = ResourceText.GetFormatted(errorID, args);
		this.ReportEnabled = true;
	}

	public ServerException(string errorID, object arg0, object arg1, object arg2)
	{
		this.ErrorText = ResourceText.GetFormatted3(errorID, arg0, arg1, arg2);
		this.ReportEnabled = true;
	}

	public ServerException(string errorID, object arg0, object arg1)
	{
		this.ErrorText = ResourceText.GetFormatted2(errorID, arg0, arg1);
		this.ReportEnabled = true;
	}

	public ServerException(string errorID, object arg0)
	{
		this.ErrorText = ResourceText.GetFormatted1(errorID, arg0);
		this.ReportEnabled = true;
	}

	public ServerException(string errorID)
	{
		this.ErrorText = ResourceText.GetString(errorID);
		this.ReportEnabled = true;
	}

	/// <summary>
	/// Takes the default message from the base exception.
	/// </summary>
	public ServerException()
	{
		this.ErrorText = base.Message;
		this.ReportEnabled = true;
	}

	public void LogTo(Level level)
	{
		qualeliaLogger.Log(level, this.ErrorText);
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue("MyMessage", this.ErrorText);
		info.AddValue("Report", this.ReportEnabled);
		base.GetObjectData(info, context);
	}
}
