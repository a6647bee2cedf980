/*
 * Holds one serializable validation-report entry: nesting level, message type, text, board id and
 * a hardware-error flag, which the shorter constructor sets to false.
 */
using System;

namespace qualelia
{
	/// <summary>One message of a validation report, at a nesting level.</summary>
	[Serializable]
	public class ValidationMessage
	{
		public int level;
		public qualeliaMessageType type;
		public string message;
		public int boardId;
		public bool isHWError;

		public ValidationMessage(int level, qualeliaMessageType type, string message, int boardId, bool isHWError)
		{
			this.level = level;
			this.type = type;
			this.message = message;
			this.boardId = boardId;
			this.isHWError = isHWError;
		}

		public ValidationMessage(int level, qualeliaMessageType type, string message, int boardId)
			: this(level, type, message, boardId, false)
		{
		}
	}
}
