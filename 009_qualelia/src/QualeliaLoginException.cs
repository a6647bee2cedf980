/*
 * Reports a failed sign-in as an exception whose only state is the message passed to its
 * constructor.
 */
using System;

namespace qualelia
{
    [Serializable]
    public class QualeliaLoginException : Exception
    {
        public QualeliaLoginException(string msg) : base(msg)
        {
        }

        /// <summary>
        /// Called during deserialization, where the base constructor restores the message from the
        /// serialized data.
        /// </summary>
        protected QualeliaLoginException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
