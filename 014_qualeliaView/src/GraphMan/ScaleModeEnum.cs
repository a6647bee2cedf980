/*
 * Declares two enums, one for scale modes and one for zoom directions.
 */
namespace qualelia.View.GraphMan
{
	public enum ScaleModeEnum
	{
		Manual,
		Auto,
		DynamicAuto,
		DynamicAutoIncrOnly
	}
	public enum ZoomDirection
	{
		/// <summary>
		/// None is -1, outside the 0 to 2 range of the other values.
		/// </summary>
		None	= -1,
		Show	= 0,
		Up		= 1,
		Down	= 2
	}
}
