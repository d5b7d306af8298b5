namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A multi-line text setting that the settings container sets in a table of its own, the same
    /// as <see cref="MultiLineTextSetting"/>.
    /// </summary>
    public class MultiLineTextSettingEx : MultiLineTextSetting
    {
    }
}
