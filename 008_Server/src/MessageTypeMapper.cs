/*
 * Maps message types to logging levels: Debug and Warning map directly, Error becomes Exception,
 * and every other value falls back to Info.
 */
using qualelia;
using qualelia.Logging;
using System;

public class MessageTypeMapper
{
	public static Level ToLevel(qualeliaMessageType messageType)
	{
		switch (messageType)
		{
			case qualeliaMessageType.Debug:
			{
				return Level.Debug;
			}
			case qualeliaMessageType.Warning:
			{
				return Level.Warning;
			}
			case qualeliaMessageType.Error:
			{
				return Level.Exception;
			}
		}
		return Level.Info;
	}
}
