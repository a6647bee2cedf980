// The owner a channel slot names (ChannelSlot.owner); nothing reads a member of it.
internal class SignalOwner
{
}
