/// <summary>
/// Progress callback that receives the current position and the total.
/// </summary>
public delegate void ProgressHandler(int position, int total);
