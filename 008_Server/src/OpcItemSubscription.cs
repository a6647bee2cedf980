/*
 * Binds one OPC item definition to its callbacks, starting with one. AddCallback copies the array
 * into a new one a single element longer, appends the callback and replaces the field, so arrays
 * already read elsewhere stay unchanged.
 */
using System;
using OPCDA.NET;

class OpcItemSubscription
{
    public OPCItemDef itemDef;
    public ItemCallback[] callbacks;
    public OpcItemSubscription(OPCItemDef opcid, ItemCallback callback)
    {
        this.itemDef = opcid;
        ItemCallback[] initial = new ItemCallback[1];
        this.callbacks = initial;
        initial[0] = callback;
    }
    public void AddCallback(ItemCallback callback)
    {
        ItemCallback[] current = this.callbacks;
        ItemCallback[] extended = new ItemCallback[current.Length + 1];
        current.CopyTo(extended, 0);
        extended[extended.Length - 1] = callback;
        this.callbacks = extended;
    }
}
