// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

namespace ComponentArt.Web.UI
{
    public enum TransitionType
    {
        None,
        Fade,
        Pixelate,
        Dissolve,
        Wipe
    }
}
