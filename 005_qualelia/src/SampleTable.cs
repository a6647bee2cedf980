/*
 * Holds sample values, scale factors and a length; nothing here ties Length to the arrays.
 */
using System;

[Serializable]
public class SampleTable
{
    public short[] Samples;
    public float[] Scales;
    public uint Length;
}
