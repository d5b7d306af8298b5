/*
 * Assembles an SQLite SELECT statement from separate clause buffers that callers append to after
 * construction. Each buffer starts with its own keyword. Reading the query joins the buffers in a
 * fixed order and drops any clause that still holds only its keyword.
 */
namespace EvbeDex.Common.SQLite {
	public class SQLiteSelectQueryBuilder {
		public System.Text.StringBuilder SelectClause { get; private set; }
		public System.Text.StringBuilder FromClause { get; private set; }
		public System.Text.StringBuilder JoinClause { get; private set; }
		public System.Text.StringBuilder WhereClause { get; private set; }
		public System.Text.StringBuilder GroupByClause { get; private set; }
		public System.Text.StringBuilder OrderByClause { get; private set; }
		public int Limit { get; set; }
		public int Offset { get; set; }
		public bool IgnoreCase { get; set; }

		/// <summary>
		/// Changes the given clause so it ends in a space; an empty builder stays empty, so an
		/// unused join clause adds nothing.
		/// </summary>
		private static void AppendSpaceToBuilderIfNecessary(System.Text.StringBuilder builder) {
			if (builder.Length > 0 && builder[builder.Length - 1] != ' ')
				builder.Append(' ');
		}

		public bool HasWhere { get { return (WhereClause.Length > 0); } }
		public string BuiltQuery {
			get {
				System.Text.StringBuilder b = new System.Text.StringBuilder();
				// These calls change the clause buffers themselves, but reading the query again is
				// harmless because a buffer already ending in a space is left alone.
				AppendSpaceToBuilderIfNecessary(SelectClause);
				AppendSpaceToBuilderIfNecessary(FromClause);
				AppendSpaceToBuilderIfNecessary(JoinClause);
				AppendSpaceToBuilderIfNecessary(WhereClause);
				AppendSpaceToBuilderIfNecessary(GroupByClause);
				AppendSpaceToBuilderIfNecessary(OrderByClause);
				b.Append(SelectClause.ToString());
				b.Append(FromClause.ToString());
				string s = JoinClause.ToString();
				if (s != string.Empty)
					b.Append(s);
				s = WhereClause.ToString();
				// Comparing with the bare keyword plus a space works only because the steps above
				// ensured that trailing space.
				if (s != "WHERE ")
					b.Append(s);
				s = GroupByClause.ToString();
				if (s != "GROUP BY ")
					b.Append(s);
				s = OrderByClause.ToString();
				if (s != "ORDER BY ") {
					// Only the third and fourth space-separated tokens are kept, so ORDER BY must
					// hold one column then a direction: "ORDER BY name DESC " becomes "ORDER BY
					// (name) COLLATE NOCASE DESC " when IgnoreCase is set, and any further columns
					// are dropped.
					string[] ss = s.Split(new char[]{' '});
					s = string.Format("ORDER BY ({0}) {1} {2} ", ss[2], (IgnoreCase ? "COLLATE NOCASE " : ""), ss[3]);
					b.Append(s);
				}
				// Zero means no limit or offset, so that clause is left out.
				if (Limit != 0)
					b.AppendFormat("LIMIT {0} ", Limit);
				if (Offset != 0)
					b.AppendFormat("OFFSET {0} ", Offset);
				return b.ToString();
			}
		}

		public SQLiteSelectQueryBuilder() {
			SelectClause = new System.Text.StringBuilder("SELECT ");
			FromClause = new System.Text.StringBuilder("FROM ");
			JoinClause = new System.Text.StringBuilder();
			WhereClause = new System.Text.StringBuilder("WHERE ");
			GroupByClause = new System.Text.StringBuilder("GROUP BY ");
			OrderByClause = new System.Text.StringBuilder("ORDER BY ");
			Limit = Offset = 0;
		}

		public string BuildQuery() {
			return BuiltQuery;
		}

	}
}
