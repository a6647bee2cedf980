/*
 * Builds a fixed set of point operations over a hardware memory layout read through raw pointers,
 * then binds them to a base address. Build fills the list only when a time-sync source is
 * configured. Execute passes a destination pointer to every point, and the getters index into the
 * list.
 */
using System.Collections.Generic;
using qualeliaHW;

internal class PointBuilder
{
    
    public PointBuilder()
    {
        _ids = new List<IPointOperation>();
    }
    
    public unsafe void Build(IoConfig ma)
    {
        _ids.Clear();

        // With the default time-sync source, the list stays empty and the header is left
        // unchanged.
        if (ma.GetTimeSyncSource() != default(TimeSource))
        {
            // HW memory config pointer
            MemoryHeader* c = (MemoryHeader*)((ApplyContext)IoConfig.Context).Header;

            // Variable array pointer
            int variableArray = c->RecordSize;

            uint traceDataBlocks = 6;
            uint bytesPerModbusSlave = 18;
            
            // The int at byte offset 18 of the header is used as the slave count; each field spans
            // 10 bytes per slave.
            int nrOfModbusSlaves = *(int*)((byte*)c + 18);
            int bytesPerField = nrOfModbusSlaves * 10;

            // The number of 18-byte blocks
            int nrTraceDataBlockRegisters = (int)((uint)*(int*)((byte*)c + 14) / (uint)nrOfModbusSlaves);
            // Block count is the int at offset 14 divided by the slave count; e.g. 40 and 4 give
            // 10 blocks.
            NativeMethods.AddMapEntry(c, 99, traceDataBlocks, unchecked((ushort)bytesPerModbusSlave), 0, 0, 0, (uint)nrTraceDataBlockRegisters, 0, 0);
            // Record size grows by 18 bytes for each block beyond the first, e.g. 9 × 18 = 162 for
            // 10 blocks.
            c->RecordSize = c->RecordSize + (nrTraceDataBlockRegisters - 1) * unchecked((int)(0xffffffff & bytesPerModbusSlave));

            qualelia.SignalId cudNoUnit = new qualelia.SignalId(0, 0, false);

            // Adds four analog points at offsets 0, 2, 4 and 6 from the original record size, all
            // with stride bytesPerField.
            uint n = 4;
            do
            {
                _ids.Add(new AnalogPoint(cudNoUnit, variableArray, bytesPerField, 1d, 0d));
                variableArray = variableArray + 2;
                --n;
            }
            while (n > 0);

            // Fifth analog point at offset 8 and a discrete point at offset 10; these are the
            // indices 4 and 5 returned by GetAnalogItem and GetDiscreteItem.
            _ids.Add(new AnalogPoint(cudNoUnit, variableArray, bytesPerField, 1d, 0d));
            _ids.Add(new DiscretePoint(cudNoUnit, variableArray + 2, bytesPerField));
        }
    }

    /// <summary>
    /// Must follow Build, because only points already in the list receive the address.
    /// </summary>
    public unsafe void Execute(byte* dst)
    {
        foreach (IPointOperation id in _ids)
            id.SetBaseAddress(dst);
    }
    
    /// <summary>
    /// Returns null instead of throwing when the index is past the end, including when Build added
    /// nothing.
    /// </summary>
    public IPointOperation GetItem(int slave)
    {
        if (slave < _ids.Count)
            return _ids[slave];
        return null;
    }

    public IPointOperation GetAnalogItem()
    {
        if (_basicGroupStartIndex < _ids.Count)
            return _ids[_basicGroupStartIndex];
        return null;
    }
    public IPointOperation GetDiscreteItem()
    {
        if (_basicGroupStartIndex + 1 < _ids.Count)
            return _ids[_basicGroupStartIndex + 1];
        return null;
    }

    /// <summary>
    /// Equals the four analog points added by the loop before the analog and discrete pair.
    /// </summary>
    public static int SignalsInHeader
    {
        get { return _basicGroupStartIndex; }
    }

    private List<IPointOperation> _ids;
    const int _basicGroupStartIndex = 4;
}
