namespace EvbeDex
{
    public static class BoolExtensions
    {
        /// <summary>The value as an xs:boolean digit: "1" for true, "0" for false.</summary>
        public static string ToIntString(this bool value)
        {
            return value ? "1" : "0";
        }
    }
}
