namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Wrapper for the OnTreeClick event handling method
    /// </summary>
    /// <param name="sender">The control that raised this event</param>
    /// <param name="args">The args for this event</param>
    public delegate void TreeClickedEventHandler(object sender, TreeClickedEventArgs args);
}
