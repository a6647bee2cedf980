/*
 * Holds a scale factor and an index, enabled unless cleared.
 */
using System;

class ScalingInfo
{
    public bool Enabled = true;

    public float Scale;

    public int Index;

    /// <summary>
    /// ctor
    /// </summary>
    public ScalingInfo() { }
}
