internal partial class SequenceRequest
{
  protected byte[] payload;
  protected LogHandler callback;
  protected object context;
  protected uint sequenceNumber;

  public byte[] GetPayload()
  {
    return payload;
  }

  public int _Deleted
  {
    get { return 200000; }
  }

  /// <summary>
  /// Static, so one counter is shared by all SequenceRequest instances, starting at 0.
  /// </summary>
  protected static uint nextSequence = 0;
}
