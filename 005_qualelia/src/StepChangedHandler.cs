/// <summary>
/// Callback that receives the current step and the total step count.
/// </summary>
public delegate void StepChangedHandler(int step, int total);
