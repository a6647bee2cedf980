// What OpcItemBinding and OpcItemSubscription hand an OPC item to: the consumers of its value and the
// callbacks told of its new state.
using OPCDA.NET;

internal interface ItemConsumer
{
}

internal delegate void ItemCallback(OPCItemState state);
