internal class BlockPoint: BlockCursor
{
    // copy constructor to enable pattern to create good performing copy
    // constructors on derived classes without enums, delegates or virtual
    // functions
    protected BlockPoint(BlockPoint x, int newStepWidth): base(x, newStepWidth)
    {
    }

    // constructor
    public BlockPoint(qualelia.SignalId signal, int vectorSize, int stepWidth)
        : base(signal, vectorSize, stepWidth)
    {
    }

    // returns the reduced signal
    public override IChannelIterator AtIndex(int stepWidth)
    {
        if (stepWidth < this.ts)
            return new ReplicatedSampleCursor(this, stepWidth);

        return new BlockPoint(this, stepWidth);
    }

    public override SampleEncoding Encoding
    {
        get { return SampleEncoding.Block; }
    }  
}
