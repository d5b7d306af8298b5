using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Builds an IMAP parenthesized list such as (a b (c d) e): items are separated by one space,
	/// and StartNewList / CloseList open and close a list inside the current one.
	/// </summary>
	public class ParenthesizedListBuilder
	{
		private readonly Stack<StringBuilder> lists = new Stack<StringBuilder>();
		private readonly StringBuilder outer = new StringBuilder();
		private bool closed = false;

		public ParenthesizedListBuilder()
		{
			lists.Push(outer);
		}

		public void AddItem(string item)
		{
			StringBuilder current = lists.Peek();
			if (current.Length > 0)
				current.Append(' ');
			current.Append(item);
		}

		/// <summary>
		/// Adds every item of the group to the current list.
		/// </summary>
		public void AddGroup(ArrayList items)
		{
			foreach (object item in items)
				AddItem(item.ToString());
		}

		public void StartNewList()
		{
			lists.Push(new StringBuilder());
		}

		/// <summary>
		/// Closes the innermost open list and adds it to the list around it.
		/// </summary>
		public void CloseList()
		{
			if (lists.Count < 2)
				return;
			StringBuilder inner = lists.Pop();
			AddItem("(" + inner + ")");
		}

		/// <summary>
		/// Closes the lists still open; nothing can be added afterwards.
		/// </summary>
		public void Close()
		{
			while (lists.Count > 1)
				CloseList();
			closed = true;
		}

		public override string ToString()
		{
			if (!closed)
				Close();
			return "(" + outer + ")";
		}
	}
}
