using System;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// The size limits of one pane of a splitter, handed to its client script; a 0 limit is
    /// unset.
    /// </summary>
    [Serializable]
    public class HyperPaneOptions
    {
        public string ResizeCookieName;
        public bool Resizable = true;
        public bool SplitBar;
        public int MinWidth;
        public int MaxWidth;
        public int Width;
        public int MinHeight;
        public int MaxHeight;
        public int Height;
    }
}
