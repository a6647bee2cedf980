/*
 * Turns a listener object and one event flag into a delegate of the handler type that event needs,
 * so callers can subscribe server, I/O, archiver, diagnostics, I/O data and OPC listeners through
 * one helper class. MessageLoggedEventArgs wraps a single qualeliaEvent for logged messages.
 * TimeRange is a tick-based begin/end pair that compares by value and can be narrowed in place by
 * intersection.
 */
using System;

namespace qualelia
{
    #region helper classes
    [Serializable]
    public class MessageLoggedEventArgs : EventArgs
    {
        /// <summary>
        /// The event constructor takes the message before the message type, the reverse of this
        /// constructor's parameter order.
        /// </summary>
        public MessageLoggedEventArgs(string src, DateTime time, qualelia.qualeliaMessageType messageType, string message)
        {
            msg = new qualeliaEvent(src, message, messageType, time);
        }

        public MessageLoggedEventArgs(qualeliaEvent ev)
        {
            msg = ev;
        }
        public qualeliaEvent msg;
    }

    #endregion

    public class DelegateHelper
    {
        /// <summary>
        /// Flags are tested in a fixed order and the first set bit wins, so Start | Stop yields
        /// only OnStart; callers needing several events must call once per flag. Returns null when
        /// no known bit is set.
        /// </summary>
        public static Delegate CreateDelegate(IPdaServerManagerEventHandler eventHandler, PdaServerManagerEventFlag flag)
        {
            if ((flag & PdaServerManagerEventFlag.Start) == PdaServerManagerEventFlag.Start)
                return new ServerInitiatedEventHandler(eventHandler.OnStart);
            if ((flag & PdaServerManagerEventFlag.Stop) == PdaServerManagerEventFlag.Stop)
                return new ServerInitiatedEventHandler(eventHandler.OnStop);
            if ((flag & PdaServerManagerEventFlag.Shutdown) == PdaServerManagerEventFlag.Shutdown)
                return new ServerEventHandler(eventHandler.OnShutDown);
            if ((flag & PdaServerManagerEventFlag.MessageLogged) == PdaServerManagerEventFlag.MessageLogged)
                return new MessageLoggedHandler(eventHandler.OnMessageLogged);
            if ((flag & PdaServerManagerEventFlag.AutoRestart) == PdaServerManagerEventFlag.AutoRestart)
                return new AutoRestartStatusChangedHandler(eventHandler.OnAutoRestartStatusChanged);
            // ProjectChanged is only served when the handler also implements
            // IPdaServerManagerEventHandler2; otherwise the method falls through to null.
            if((flag & PdaServerManagerEventFlag.ProjectChanged) == PdaServerManagerEventFlag.ProjectChanged)
            {
                IPdaServerManagerEventHandler2 real = eventHandler as IPdaServerManagerEventHandler2;
                if (real != null)
                    return new ServerProjectNameEventHandler(real.OnProjectNameChanged);
            }
            return null;
        }

        /// <summary>
        /// Same first-match rule: IoConfigChanged takes precedence over TechnostringReceived when
        /// both bits are set.
        /// </summary>
        public static Delegate CreateDelegate(IIoManagerEventHandler eventHandler, IoManagerEventFlag flag)
        {
            if ((flag & IoManagerEventFlag.IoConfigChanged) == IoManagerEventFlag.IoConfigChanged)
                return new IoConfigChangedHandler(eventHandler.OnIoConfigChanged);
            if ((flag & IoManagerEventFlag.TechnostringReceived) == IoManagerEventFlag.TechnostringReceived)
                return new TechnostringReceivedHandler(eventHandler.OnTechnostringReceived);
            
            return null;
        }

        public static Delegate CreateDelegate(IArchiverEventHandler eventHandler, ArchiverEventFlag flag)
        {
            if ((flag & ArchiverEventFlag.ArchiverStarted) == ArchiverEventFlag.ArchiverStarted)
                return new ServerEventHandler(eventHandler.OnArchiverStarted);
            if ((flag & ArchiverEventFlag.ArchiverStopped) == ArchiverEventFlag.ArchiverStopped)
                return new ServerEventHandler(eventHandler.OnArchiverStopped);
            if ((flag & ArchiverEventFlag.ConfigChanged) == ArchiverEventFlag.ConfigChanged)
                return new ServerInitiatedEventHandler(eventHandler.OnArchiverConfigChanged);

            return null;
        }

        /// <summary>
        /// No flag is needed because each of these listener types has a single event; the result is
        /// never null.
        /// </summary>
        public static Delegate CreateDelegate(IDiagnoseEventHandler eventHandler)
        {
            return new DiagnoseInfoEventHandler(eventHandler.OnNewDiagnoseInfo);
        }

        public static Delegate CreateDelegate(IIoDataEventHandler eventHandler)
        {
            return new NewIoDataEventHandler(eventHandler.OnNewIoData);
        }

        /// <summary>
        /// Shutdown is checked before DataChange and maps to the standard EventHandler type.
        /// </summary>
        public static Delegate CreateDelegate(IOPCEventHandler eventHandler, OPCEventFlag flag)
        {
            if ((flag & OPCEventFlag.Shutdown) == OPCEventFlag.Shutdown)
                return new EventHandler(eventHandler.OnOPCShutdown);
            if ((flag & OPCEventFlag.DataChange) == OPCEventFlag.DataChange)
                return new OPCDataChangeHandler(eventHandler.OnOPCDataChange);
            return null;
        }
    }

    //small helper struct for time range intersection
    [Serializable]
    public struct TimeRange
    {
        /// <summary>
        /// No ordering check is made; a begin at or after the end is accepted and reported by
        /// IsEmpty.
        /// </summary>
        public TimeRange(long begin, long end)
        {
            Begin = begin;
            End = end;
        }

        public TimeRange(long begin, TimeSpan length)
        {
            Begin = begin;
            // Length is added in ticks of 100 ns, e.g. begin 0 with one second gives End
            // 10,000,000.
            End = begin + length.Ticks;
        }

        public TimeSpan Range
        {
            get { return TimeSpan.FromTicks(End - Begin); }
        }

        public bool IsEmpty
        {
            // Both zero-length and reversed ranges count as empty.
            get { return (Begin >= End); }
        }

        public long Begin;
        public long End;

        /// <summary>
        /// Equality compares both ends, and Equals delegates to this operator for boxed TimeRange
        /// values.
        /// </summary>
        public static bool operator==(TimeRange t1, TimeRange t2)
        {
            return (t1.Begin == t2.Begin && t1.End == t2.End);
        }
        public static bool operator!=(TimeRange t1, TimeRange t2)
        {
            return (t1.Begin != t2.Begin || t1.End != t2.End);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TimeRange))
                return false;
            TimeRange t = (TimeRange)obj;
            return (this == t);
        }

        /// <summary>
        /// Equal ranges always produce equal hashes because the value depends only on Begin and
        /// End.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)(Begin / 1000000 + (Begin-End));
        }

        /// <summary>
        /// Changes this value in place; because TimeRange is a struct, calling it on a copy leaves
        /// the original unchanged. 10..20 intersected with 15..30 gives 15..20, while with 25..30
        /// it gives 25..20, which IsEmpty reports as empty.
        /// </summary>
        public void Intersect(TimeRange t)
        {
            Begin = Math.Max(Begin, t.Begin);
            End = Math.Min(End, t.End);
        }

        /// <summary>
        /// Begin and End are read as DateTime ticks, and only the time of day down to microseconds
        /// is shown, so the date is dropped.
        /// </summary>
        public override string ToString()
        {
            DateTime b = new DateTime(Begin);
            DateTime e = new DateTime(End);
            return string.Format("{0} -> {1}", b.ToString("HH:mm:ss.ffffff"), e.ToString("HH:mm:ss.ffffff"));
        }

        public string DebugString
        {
            get
            {
                return ToString();
            }
        }

    }
}
