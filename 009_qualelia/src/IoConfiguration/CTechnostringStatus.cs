/*
 * Carries the live state of one technostring: the last received string, a status text, a message
 * counter, a tick timestamp and one timestamp per section, serialized field by field through
 * SerializationHelper for transfer between processes.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace qualelia.IoConfiguration
{
	[Serializable]
	public class CTechnostringStatus : ISerializable
	{
		public string CurrentString;
		public string StatusText;
		public Int64 MessageCounter;
        public Int64 Timestamp; //gives time in TimeSpan.Ticks (see DateTime.Ticks)
        /// <summary>
        /// The parameterless constructor leaves this null until a caller assigns a list.
        /// </summary>
        public List<Int64> SectionTimestamps;

		public CTechnostringStatus()
        {
        }

        #region ISerializable Members

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
			SerializationHelper.Serialize(this, typeof(CTechnostringStatus), info);
        }

		protected CTechnostringStatus(SerializationInfo info, StreamingContext context)
		{
			SerializationHelper.Deserialize(this, typeof(CTechnostringStatus), info);
		}

        #endregion
    }
}
