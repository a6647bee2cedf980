/*
 * Toggles whether a view accepts user interaction through one read-write flag.
 */
namespace qualelia.Client.View
{
    public interface IInteractiveView
    {
        bool AllowInteraction { get; set; }
    }
}
