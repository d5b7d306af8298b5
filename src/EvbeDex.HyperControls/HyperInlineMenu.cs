namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A <see cref="HyperMenu"/> that opens in place under its own button.
    /// </summary>
    public class HyperInlineMenu : HyperMenu
    {
        /// <summary>
        /// Positions the open menu from the button's offset rather than the page's.
        /// </summary>
        public bool UseOffsetPosition { get; set; }
    }
}
