namespace EvbeDex.Compression.Zip
{
    /// <summary>
    /// Whether Zip64 extensions are written (SharpZipLib's UseZip64).
    /// </summary>
    public enum UseZip64
    {
        Off = ICSharpCode.SharpZipLib.Zip.UseZip64.Off,
        On = ICSharpCode.SharpZipLib.Zip.UseZip64.On,
        Dynamic = ICSharpCode.SharpZipLib.Zip.UseZip64.Dynamic
    }
}
