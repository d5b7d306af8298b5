// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

namespace ComponentArt.Web.UI
{
    public enum SlideType
    {
        None,
        Linear,
        ExponentialDecelerate,
        ExponentialAccelerate,
        Bounce
    }
}
