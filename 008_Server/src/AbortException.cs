/*
 * Adds no message or fields; its type alone marks the abort.
 */
using System;
using System.Runtime.Serialization;

class AbortException : Exception
{
    protected AbortException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
    public AbortException(){}
}
