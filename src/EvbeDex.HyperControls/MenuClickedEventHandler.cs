namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Method that will handle the out come of navigation menu item click
    /// </summary>
    /// <param name="sender">The control that raised this event</param>
    /// <param name="args">The argument for this event</param>
    public delegate void MenuClickedEventHandler(object sender, MenuClickedEventArgs args);
}
