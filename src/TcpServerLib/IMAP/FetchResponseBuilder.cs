using System;

namespace TcpServerLib.IMAP
{
	/// <summary>
	/// 建立符合IMAP規格的Fetch回覆字串.
	/// </summary>
	public class FetchResponseBuilder
	{
		private System.Text.StringBuilder sb = new System.Text.StringBuilder();
		private bool  isFirstDataItem = true;	// 第一個資料項前面不用再放空白
		
		/// <summary>
		/// 建構一個Fetch回覆物件，傳入郵件號碼.
		/// </summary>
		/// <param name="messageNumber">郵件號碼.</param>
		public FetchResponseBuilder( int messageNumber )
		{
			sb.AppendFormat("* {0} FETCH (" , messageNumber);		
		}

		/// <summary>
		/// 增加回覆項,如：RFC822 {xxxx}.
		/// </summary>
		/// <param name="dataItem">資料項.</param>
		/// <param name="dataValue">資料值.</param>		
		public void Add( string dataItem , string dataValue )
		{
			if(!isFirstDataItem)	// 第一個資料項前面不用再放空白
				sb.Append(" ");
			else
				isFirstDataItem = false;
			sb.AppendFormat("{0} {1}" , dataItem , dataValue );
		}

		/// <summary>
		/// 傳回符合IMAP規格的Fetch回覆字串
		/// </summary>
		/// <returns>字串</returns>
		public override string ToString()
		{
			// ToString appends ")" on every call, so it should be called only once. With no data
			// items added, the text ends in "()" and an empty string is returned.
			string rs = sb.Append(")").ToString();
			if (rs.EndsWith("()"))
                return "";

			return rs;
		}
	}
}
