namespace EvbeDex.ZallaLio.MailStore.Stats
{
    /// <summary>
    /// The time slots of the stat files: one slot per ten minutes, so a day holds 144 slots.
    /// </summary>
    public static class Statistics
    {
        public const int MinutePerSlot = 10;
        public const int SlotsPerHour = 60 / MinutePerSlot;
        public const int MaxCount_Slots = 24 * SlotsPerHour;
    }
}
