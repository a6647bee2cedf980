/*
 * Holds a set of message counters: totals received and sent, sequence errors, and paired count and
 * response-count fields for Watchdog, Disc, Req and Stop messages. Clone copies the counters into
 * a new instance, so a caller can keep a snapshot of them.
 */
using System;

namespace qualelia
{
    /// <summary>
    /// Summary description for CMmcMessageDiag.
    /// </summary>
    [Serializable()]
    public class CMmcMessageDiag
    {
        public int RecvCount;
        public int SendCount;
        public int SeqErrors;
        public int WatchdogCount;
        public int WatchdogRespCount;
        public int DiscCount;
        public int DiscRespCount;
        public int ReqCount;
        public int ReqRespCount;
        public int StopCount;
        public int StopRespCount;

        /// <summary>
        /// Copies all eleven int counters by value into a new object, so later increments on this
        /// instance do not change the copy, and changes to the copy do not reach this instance.
        /// </summary>
        public CMmcMessageDiag Clone()
        {
            CMmcMessageDiag aClone;

            aClone = new CMmcMessageDiag();
            aClone.RecvCount = this.RecvCount;
            aClone.SendCount = this.SendCount;
            aClone.SeqErrors = this.SeqErrors;
            aClone.WatchdogCount = this.WatchdogCount;
            aClone.WatchdogRespCount = this.WatchdogRespCount;
            aClone.DiscCount = this.DiscCount;
            aClone.DiscRespCount = this.DiscRespCount;
            aClone.ReqCount = this.ReqCount;
            aClone.ReqRespCount = this.ReqRespCount;
            aClone.StopCount = this.StopCount;
            aClone.StopRespCount = this.StopRespCount;

            return(aClone);
        }
    }
}
