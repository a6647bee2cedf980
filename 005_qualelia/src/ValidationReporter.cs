/*
 * Collects validation messages and forwards them in arrays to an `IValidateCallback`. EnterScope
 * and ExitScope track a nesting level. A scope entered without success only caches its heading in
 * `PendingMessages`; that heading is flushed ahead of the next emitted message, or dropped when
 * the scope exits with nothing reported. Warning and error counts reset at each scope change, and
 * each scope is throttled by MessageLimit. If the callback throws, it is discarded for good. The
 * other methods test whether the callback implements a specialised interface and forward dialogs
 * or fatal errors to it.
 */
using System;
using System.Collections;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using qualelia;

public class ValidationReporter : ValidationContext
{
	public ValidationReporter(IValidateCallback callback)
	{
		Callback = callback;
		PendingMessages = new ArrayList();
		NestingLevel = 0;
		OverallMessageType = qualeliaMessageType.Informational;
		SectionMessageType = qualeliaMessageType.Informational;
		DeletedFlag = false;
		WarningCount = 0;
		ErrorCount = 0;
	}

	public virtual void Emit(qualeliaMessageType type, string messageText, int boardID,
		[MarshalAs(UnmanagedType.U1)] bool isHWError)
	{
		ValidationMessage[]	valMessages;
		int i;

		valMessages = null;
		// The message is tagged with the current NestingLevel, so the receiver can indent it.
		ValidationMessage valMessage = new ValidationMessage(NestingLevel, type,
			messageText, boardID, isHWError);

		// Cached scope headings go first, so the receiver sees the headings before the message
		// they enclose.
		if (PendingMessages.Count > 0)
		{
			// send cached messages together with this one
			valMessages = new ValidationMessage[PendingMessages.Count + 1];
			for (i = 0; i < PendingMessages.Count; i++)
				valMessages[i] = (ValidationMessage)PendingMessages[i];
			valMessages[valMessages.Length - 1] = valMessage;

			// empty list
			PendingMessages.Clear();
		}
		else
		{
			valMessages = new ValidationMessage[1];
			valMessages[0] = valMessage;
		}

		// Both message types only ever escalate: a warning never lowers an Error back to Warning.
		if (type == qualeliaMessageType.Error)
		{
			OverallMessageType = qualeliaMessageType.Error;
			SectionMessageType = qualeliaMessageType.Error;
			ErrorCount++;
		}
		else if (type == qualeliaMessageType.Warning)
		{
			if (OverallMessageType == qualeliaMessageType.Informational)
				OverallMessageType = qualeliaMessageType.Warning;

			if (SectionMessageType == qualeliaMessageType.Informational)
				SectionMessageType = qualeliaMessageType.Warning;

			WarningCount++;
		}

		// Counts are incremented before this check. With MessageLimit 15, the 15th warning or
		// error is sent followed by a "..." marker, and the 16th onward return without reporting.
		// One exception: the first error in a scope is always sent, for example after 15 warnings.
		if (WarningCount + ErrorCount >= MessageLimit)
		{
			// the first error is always shown
			if (ErrorCount != 1 || type != qualeliaMessageType.Error)
			{
				// only show this once
				if (WarningCount + ErrorCount == MessageLimit)
				{
					ValidationMessage[] sample = new ValidationMessage[valMessages.Length + 1];
					Array.Copy(valMessages, sample, valMessages.Length);

					// The marker uses the current message's type and board.
					sample[sample.Length - 1] = new ValidationMessage(NestingLevel, type, "...", boardID);
					valMessages = sample;
				}
				else
					return;	// do not show anything
			}
		}

		try
		{
			if (Callback != null)
				Callback.Report(valMessages);
		}
		catch (Exception)
		{
			// After a callback throws, every later report from this instance is skipped.
			Callback = null;
		}
	}

	/// <summary>
	/// Plain log entries are never marked as hardware errors.
	/// </summary>
	public override void Log(qualeliaMessageType type, string messageText, int boardID)
	{
		Emit(type, messageText, boardID, false);
	}

	public virtual void EnterScope([MarshalAs(UnmanagedType.U1)]
		bool success, string description, int boardID)
	{
		ValidationMessage[] valMessages;
		int i;

		// On success the cached headings and this description are reported at once. Otherwise the
		// description waits in the cache until a message arrives inside the scope.
		if (success)
		{
			valMessages = new ValidationMessage[PendingMessages.Count + 1];
			for (i = 0; i < PendingMessages.Count; i++)
				valMessages[i] = (ValidationMessage)PendingMessages[i];
			valMessages[valMessages.Length - 1] = new ValidationMessage(NestingLevel,
				qualeliaMessageType.Informational, description, boardID);

			// empty list
			PendingMessages.Clear();

			try
			{
				if (Callback != null)
					Callback.Report(valMessages);
			}
			catch (Exception)
			{
				Callback = null;
			}
		}
		else
			PendingMessages.Add(new ValidationMessage(NestingLevel, qualeliaMessageType.Informational, description, boardID));

		// Raising the level and resetting the counts gives each nested scope its own message
		// budget.
		NestingLevel++;
		WarningCount = 0;
		ErrorCount = 0;
	}

	public virtual void ExitScope()
	{
		NestingLevel--;

		WarningCount = 0;
		ErrorCount = 0;

		// remove higher messages
		if (PendingMessages.Count > 0)
		{
			// Walks from the newest entry and removes cached headings at or below the closed
			// level. For example, a heading cached at level 0 is removed when the level returns to
			// 0. It stops at the first heading from an enclosing scope.
			for (int i = PendingMessages.Count - 1; i >= 0; i--)
			{
				ValidationMessage valMessage = (ValidationMessage)PendingMessages[i];
				if (valMessage.level >= NestingLevel)
					PendingMessages.RemoveAt(i);
				else
					break;
			}
		}
	}

	public virtual void ResetSectionMessageType()
	{
		// Starts a new section; OverallMessageType is left untouched.
		SectionMessageType = qualeliaMessageType.Informational;
	}

	public override bool HasErrors
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return DeletedFlag;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			// The OR makes the flag sticky: once set true, setting false does not clear it.
			DeletedFlag |= value;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool HasProfibusCallback()
	{
		return Callback is IProfibusValidateCallback;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool HasHPCiCallback()
	{
		return Callback is IHPCiValidateCallback;
	}

	public virtual void ShowHPCiDialog(IHPCiRequestInfoProvider infoProv)
	{
		// Does nothing when the callback lacks this interface, and likewise for the other Show and
		// Report methods.
		IHPCiValidateCallback ipShow = Callback as IHPCiValidateCallback;

		if (ipShow != null)
			ipShow.ShowHPCiValidateDialog(infoProv);
	}

	public virtual void ReportHPCiFatalError(string messageText)
	{
		IHPCiValidateCallback ipError = Callback as IHPCiValidateCallback;

		if (ipError != null)
			ipError.FatalErrorOccured(messageText);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool HasSDCCallback()
	{
		return Callback is ISDCValidateCallback;
	}

	public virtual void ShowSDCDialog([MarshalAs(UnmanagedType.U1)]
		bool useVersionH, ISDCRequestInfoProvider infoProv)
	{
		ISDCValidateCallback ipShow = Callback as ISDCValidateCallback;

		if (ipShow != null)
			ipShow.ShowSDCValidateDialog(useVersionH, infoProv);
	}

	public virtual void ReportSDCFatalError(string messageText)
	{
		ISDCValidateCallback ipError = Callback as ISDCValidateCallback;

		if (ipError != null)
			ipError.FatalSDCErrorOccured(messageText);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool HasProfinetCallback()
	{
		return Callback is IProfinetValidateCallback;
	}

	public virtual void ShowProfinetDialog(IProfinetInfoProvider infoProv)
	{
		IProfinetValidateCallback ipShow = Callback as IProfinetValidateCallback;

		if (ipShow != null)
			ipShow.ShowProfinetValidateDialog(infoProv);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool HasXPAdvCallback()
	{
		return Callback is IXPAdvValidateCallback;
	}

	public virtual void ShowXPAdvDialog(IHPCiRequestInfoProvider infoProv)
	{
		IXPAdvValidateCallback ipShow = Callback as IXPAdvValidateCallback;

		if (ipShow != null)
			ipShow.ShowXPAdvValidateDialog(infoProv);
	}

	public virtual void ReportXPAdvFatalError(string messageText)
	{
		IXPAdvValidateCallback ipError = Callback as IXPAdvValidateCallback;

		if (ipError != null)
			ipError.XPAdvFatalErrorOccured(messageText);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool HasMmcCallback()
	{
		return Callback is IMmcValidateCallback;
	}

	public virtual void ShowMmcDialog(IHPCiRequestInfoProvider infoProv)
	{
		IMmcValidateCallback ipShow = Callback as IMmcValidateCallback;

		if (ipShow != null)
			ipShow.ShowMmcValidateDialog(infoProv);
	}

	public virtual void ReportMmcFatalError(string messageText)
	{
		IMmcValidateCallback ipError = Callback as IMmcValidateCallback;

		if (ipError != null)
			ipError.MmcFatalErrorOccured(messageText);
	}

	public virtual void Reset()
	{
	}

	protected IValidateCallback Callback;

	protected ArrayList	PendingMessages;	// cache for error and info messages of hardware detection
	protected int NestingLevel;		// current level for nesting of messages
	protected qualeliaMessageType OverallMessageType;
	protected bool DeletedFlag;
	protected int WarningCount;
	protected int ErrorCount;
	protected qualeliaMessageType SectionMessageType;

	// maximum amount of warnings and errors shown
	protected static int MessageLimit = 15;
}
