/*
 * Plain field holder: two color indices, arrow, node, buffer, text, active flag.
 */
namespace qualelia.View.FFT
{
  class LegendEntry
  {
    public int iColorAxis, iColorCurve;
    public LegendArrow arrow;
    public LegendNode node;
    public float buffer;
    public string text;
    public bool active;
  }
}
