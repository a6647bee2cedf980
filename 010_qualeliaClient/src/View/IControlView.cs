/*
 * Lets callers drive a graph view: play state, auto color and scale, zoom out, and adding or
 * clearing channels.
 */
namespace qualelia.Client.View
{
    public interface IControlView
    {
        void GraphSetPlay(bool play);
        bool GraphGetPlay();
        void GraphAutoColor();
        void GraphAutoScale();
        void GraphZoomOut(bool all);
        void AddChannel(string id, bool newGraph, bool newYAxis);
        void DeleteAllChannels();
        bool ShowToolbar { set; }
    }
}
