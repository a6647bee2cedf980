/*
 * Serializable container pairing one metadata table with an array of entries.
 */
using System;

[Serializable]
public class ResourceBundle
{
    public SampleTable Metadata;

    public NativeSummary[] Entries;
}
