// Stand-in for the Nevron charting library's Nevron.Standard namespace (frames and render formats
// the web's chart pages name). Only the members the pages call.

namespace Nevron.Standard
{
    /// <summary>The bevel of a chart's background frame.</summary>
    public enum BevelStyle { None, Raised, Lowered }
}

namespace Nevron.NChartServer
{
    /// <summary>The image format a chart is rendered to.</summary>
    public enum RenderType { Gif, Jpeg, Png, Svg, Bmp }
}

namespace Nevron.Standard
{
    /// <summary>The frame drawn around a chart's background.</summary>
    public class NStandardBackgroundFrame
    {
        public float Width;
        public BevelStyle OuterStyle;
        public BevelStyle InnerStyle;
    }
}
