namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A statistics file header entry: the kind of data and the offset of its block.
	/// </summary>
	public class StatItem
	{
		private readonly StatisticDataType type;
		private readonly int offset;

		public StatItem(StatisticDataType type, int offset)
		{
			this.type = type;
			this.offset = offset;
		}

		public StatisticDataType Type
		{
			get { return type; }
		}

		public int Offset
		{
			get { return offset; }
		}
	}
}
