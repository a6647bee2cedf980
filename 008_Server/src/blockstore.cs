/*
 * Holds a lock-guarded list of Block objects. GetBlockData and GetBlockRange find a block by id
 * through FindBlock and return null when no block matches, and ReleaseAll empties the store.
 */
using System.Collections.Generic;

public partial class BlockStore
{
    private List<Block> blocks;
    private object blockLock;
    private int counter;

    public BlockStore()
    {
        blocks = new List<Block>();
        blockLock = new object();
        counter = 0;
    }

    public byte[] GetBlockData(int id)
    {
        Block block = FindBlock(id);
        if (block != null)
            return block.GetData();
        return null;
    }

    public byte[] GetBlockRange(int id, int offset, int length)
    {
        Block block = FindBlock(id);
        if (block != null)
            return block.GetRange(offset, length);
        return null;
    }

    public void ReleaseAll()
    {
        // Every block is released before the list is cleared, and both steps run under blockLock.
        using (new LockScope(blockLock))
        {
            foreach (Block block in blocks)
                block.Release();
            blocks.Clear();
        }
    }
}
