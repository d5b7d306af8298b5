/*
 * Store supplement 10 for mailing lists. It fills the three address columns of every MailingList
 * row, deriving the reply-to column from the row's existing ReplyToList flag.
 */
using System;
using System.Linq;
using EvbeDex.MailStore.Data.SQLite;
using System.Data;

namespace EvbeDex.ZallaLio.MailStore.MailingLists.StoreMigrations
{
    public class MigrationSuplementTen : MigrationSupplementBase
    {
        override public int VersionNumber
        {
            get { return 10; }
        }
        override public void Execute(string domainPath, string domainName, string connectionString)
        {
            DataSet dsMailingLists = SQLiteHelper.ExecuteDataset(connectionString, "SELECT ML.* from MailingList ML");
            DataTable dtMailingLists = dsMailingLists.Tables[0];
            string listReplyTo = string.Empty;
            string listTo = string.Empty;
            string listFrom = string.Empty;
            foreach (DataRow drMailingList in dtMailingLists.Rows)
            {
                bool bReplyToList = Convert.ToBoolean(drMailingList["ReplyToList"]);
                int mlId = Convert.ToInt32(drMailingList["ID"]);
                // When ReplyToList is true, replies go to the list address; otherwise they go to
                // the poster. The To column is always set to the list and the From column to the
                // poster.
                listReplyTo = bReplyToList ? "LISTADDRESS" : "POSTERADDRESS";
                listTo = "LISTADDRESS";
                listFrom = "POSTERADDRESS";
                // Runs one UPDATE per row, matched by ID, with positional parameters given in
                // column order.
                SQLiteHelper.ExecuteNonQuery(connectionString, "UPDATE MailingList SET ListReplyToAddress=?,ListToAddress=?,ListFromAddress=? WHERE ID=?", listReplyTo, listTo, listFrom, mlId);
            }


        }
    }
}
