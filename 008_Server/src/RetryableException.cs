/*
 * Exception that carries a flag telling callers whether the failure may be retried. The timeout
 * argument sets that flag directly.
 */
using qualelia;
using qualelia.Server.Archiver;
using System;
using System.Runtime.InteropServices;

internal class RetryableException : Exception
{
	public bool IsRetryable;

	public RetryableException(string message, [MarshalAs(UnmanagedType.U1)] bool timeout, Exception e) : base(message, e)
	{
		this.IsRetryable = timeout;
	}

	public RetryableException(string message, [MarshalAs(UnmanagedType.U1)] bool timeout) : base(message)
	{
		this.IsRetryable = timeout;
	}
}
