/*
 * LineTick pairs a label with its pixel position, and TickCollection holds separate date and time
 * tick arrays that start empty rather than null.
 */
namespace qualelia.View.velveNor
{
  struct LineTick
  {
    public LineTick(int pixel, string text)
    {
      this.pixel = pixel;
      this.text = text;
    }
    public int pixel;
    public string text;
  }

  class TickCollection
  {
    public TickCollection()
    {
      DateTicks = new LineTick[0];
      TimeTicks = new LineTick[0];
    }
    public LineTick[] DateTicks;
    public LineTick[] TimeTicks;
  }
}
