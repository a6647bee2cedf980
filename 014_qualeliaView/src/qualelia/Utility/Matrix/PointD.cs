/*
 * A pair of double coordinates, X and Y.
 */
namespace qualelia.Utility.Matrix
{
  public struct PointD
  {
    public double X;
    public double Y;
    public PointD(double x, double y)
    {
      X = x;
      Y = y;
    }
  }
}
