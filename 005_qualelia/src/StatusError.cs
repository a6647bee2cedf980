/*
 * An exception whose text combines the message with the text GetErrorText gives for a numeric
 * status code. Every public constructor also copies that text into IoMap.LastMessage.
 * IsCriticalCode classifies the stored code.
 */
using System;
using System.Runtime.InteropServices;

[Serializable]
public partial class StatusError : ConfigException
{
   private int errorCode;

	private StatusError()
	{
	}

	public StatusError(string message, uint code, object arg1, object arg2) : base(message, arg1, arg2)
	{
		// The uint code is cast to int, so codes with the top bit set are stored as negative
		// values.
		errorCode = (int)code;
		errorText = string.Format("{0} : {1}", errorText, GetErrorText(code));
		IoMap.LastMessage = errorText;
	}

	public StatusError(string message, uint code, object arg1) : base(message, arg1)
	{
		errorCode = (int)code;
		errorText = string.Format("{0} : {1}", errorText, GetErrorText(code));
		IoMap.LastMessage = errorText;
	}

	public StatusError(string message, uint code) : base(message)
	{
		errorCode = (int)code;
		errorText = string.Format("{0} : {1}", errorText, GetErrorText(code));
		IoMap.LastMessage = errorText;
	}

	/// <summary>
	/// With only a code, the message consists of the code's text alone.
	/// </summary>
	public StatusError(uint code)
	{
		errorCode = (int)code;
		errorText = GetErrorText(code);
		IoMap.LastMessage = errorText;
	}

   public int ErrorCode
   {
      get
      {
         return errorCode;
      }
   }

   /// <summary>
   /// A code counts as critical only when it has a bit in common with the mask below and its low
   /// byte is 37, 79 or 233. Every other code returns false.
   /// </summary>
   [return: MarshalAs(UnmanagedType.U1)]
	public bool IsCriticalCode()
	{
      bool critical = false;

      if ((errorCode & -536543232) != 0)
      {
         int lowByte = errorCode & 255;
         if (lowByte == 37)
            critical = true;

         if (lowByte == 79)
            critical = true;

         if (lowByte == 233)
            critical = true;
      }

      return critical;
   }
}
