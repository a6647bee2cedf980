/*
 * Models a channel that has an id, a digital flag and a time base but holds no samples. Its
 * available time always runs from zero for 100 seconds, and both its iterator and its inserter
 * come back null, so callers can read its metadata but get no sample access through it.
 */
using System;
using System.Collections;
using qualelia;
using qualelia.Expressions.Data;

// channel data without samples over a fixed time range of 100 seconds
internal class FixedChannelData : IChannelData
{
  protected string id;
  protected bool digital;
  protected int xbase;

  public FixedChannelData(string id, bool digital, int xbase)
  {
    this.id = id;
    this.digital = digital;
    this.xbase = xbase;
  }

  #region IChannelData Members

  public virtual string Id
  {
    get { return id; }
    // Assignments are discarded, so the id always stays as the constructor set it.
    set {  }
  }

  public virtual int xBase
  {
    get { return xbase; }
    set {  }
  }

  public virtual bool Digital
  {
    get { return digital; }
  }

  public virtual TimeRange AvailableTime
  {
    get
    {
      TimeSpan ts = TimeSpan.FromSeconds(100);
      return new TimeRange(0, ts);
    }
  }

  public virtual IChannelDataIterator CreateIterator(TimeRange range)
  {
    return null;
  }

  public virtual IChannelDataInserter CreateInserter()
  {
    return null;
  }
  #endregion
}

internal partial class DiagnosableChannelData : FixedChannelData, IChannelDiagnose
{
  protected SignalBase virtSignal;

  public static ArrayList References = new ArrayList();
}
