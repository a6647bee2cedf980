/*
 * Binds one OPC item definition to every consumer of its value. AddConsumer copies the array into
 * one a single element longer and appends, so an array already handed out never changes.
 */
using System;
using OPCDA.NET;

class OpcItemBinding
{
    public OPCItemDef itemDef;
    public ItemConsumer[] consumers;
    public OpcItemBinding(OPCItemDef itemDef, ItemConsumer consumer)
    {
        this.itemDef = itemDef;
        this.consumers = new ItemConsumer[] { consumer };
    }
    public void AddConsumer(ItemConsumer consumer)
    {
        ItemConsumer[] current = this.consumers;
        ItemConsumer[] extended = new ItemConsumer[current.Length + 1];
        current.CopyTo(extended, 0);
        extended[extended.Length - 1] = consumer;
        this.consumers = extended;
    }
}
