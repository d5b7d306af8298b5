namespace EvbeDex.Common.Text
{
    /// <summary>
    /// A character set; the value is its Windows code page.
    /// </summary>
    public enum Charset
    {
        Unicode = 1200,
        UTF8 = 65001
    }
}
