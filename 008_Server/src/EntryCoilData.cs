/*
 * Holds one entry coil's samples and timing: numbered buckets, primary and secondary sample lists
 * reached through indexes -1 and -2, named sample groups, and a floor and cutoff that bound
 * results. Trim subtracts delay from the effective floor and snaps the cutoff down to a multiple
 * of step. When a writer is given, it then drops one sample from the end of the primary list for
 * each step the cutoff moved back.
 */
using System;
using System.Collections.Generic;

internal partial class EntryCoilData
{
    public float Offset;
    public string Id;
    public float Duration;
    public float Cutoff;
    public float Remaining;
    public long Size;
    public long Bytes;
    public DateTime Timestamp;
    public bool[] Flags;
    protected float Floor;
    protected List<float[]>[] Buckets;
    protected List<float[]> Primary;
    protected Dictionary<string, SampleGroup> Times;
    protected List<float[]> Secondary;

    public EntryCoilData(long size, DateTime timestamp, string id, int bucketCount, int timeCapacity)
    {
        Offset = 0f;
        Size = size;
        Timestamp = timestamp;
        Id = id;
        Buckets = new List<float[]>[bucketCount];
        for (int i = 0; i < Buckets.Length; i++)
            Buckets[i] = new List<float[]>();
        Times = new Dictionary<string, SampleGroup>(timeCapacity);
        Primary = new List<float[]>();
        Secondary = new List<float[]>();
        Flags = null;
    }

    /// <summary>
    /// The setter writes only Floor, so reading the property back returns the larger of that value
    /// and Cutoff.
    /// </summary>
    public float EffectiveFloor
    {
        get { return Math.Max(Floor, Cutoff); }
        set { Floor = value; }
    }

    /// <summary>
    /// A Remaining of exactly zero means no cap; any other value clamps the primary result.
    /// </summary>
    public float ComputeForward(float step, float delay)
    {
        float value = Compute(step, delay, Primary);
        if (Remaining != 0f)
            return Math.Min(Remaining, value);
        return value;
    }

    public float ComputeSecondary(float step, float delay)
    {
        return Compute(step, delay, Secondary);
    }

    /// <summary>
    /// Any other negative index, or one past the bucket count, throws IndexOutOfRangeException.
    /// </summary>
    public List<float[]> GetBuckets(int index)
    {
        if (index == -1)
            return Primary;
        if (index == -2)
            return Secondary;
        return Buckets[index];
    }

    public void AddTime(string name, int capacity)
    {
        SampleGroup group = new SampleGroup(capacity);
        Times.Add(name, group);
    }

    public SampleGroup FindTime(string name)
    {
        SampleGroup group = null;
        if (Times.TryGetValue(name, out group))
            return group;

        AcquisitionLog.Error("No time data found for {0} in entrycoil {1}", name, Id);
        return null;
    }

    /// <summary>
    /// Example with Floor 4, Cutoff 10, step 2 and delay 3: Cutoff becomes (int)(7/2)*2 = 6 and
    /// Floor becomes 6 - 3 = 3. With a writer, count is (10-6)/2 = 2, so a last primary block of 5
    /// values shrinks to its first 3.
    /// </summary>
    public void Trim(float step, float delay, ChannelWriter writer)
    {
        float floor = Math.Max(Floor, Cutoff);
        float oldCutoff = Cutoff;
        Cutoff = (int)((floor - delay) / step) * step;
        Floor = Math.Max(Floor, Cutoff) - delay;

        if (writer == null)
        {
            Remaining = Math.Max(Floor, Cutoff);
        }
        else
        {
            Remaining = Remaining - (writer.GetOutput() as HistoryCursor).FindTime(Offset);

            // drop the samples behind the new cut position
            int count = (int)((oldCutoff - Cutoff) / step);
            for (int index = Primary.Count - 1; index >= 0 && count > 0; index--)
            {
                float[] block = Primary[index];
                if (block.Length <= count)
                {
                    Primary.RemoveAt(index);
                    count -= block.Length;
                }
                else
                {
                    float[] trimmed = new float[block.Length - count];
                    Array.Copy(block, trimmed, trimmed.Length);
                    Primary[index] = trimmed;
                    count = 0;
                }
            }
        }
    }
}
