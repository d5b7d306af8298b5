namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Wrapper for the OnTreeExpand event handling method
    /// </summary>
    /// <param name="sender">The control that raised this event</param>
    /// <param name="args">The args for this event</param>
    public delegate void TreeExpandedEventHandler(object sender, TreeExpandedEventArgs args);
}
