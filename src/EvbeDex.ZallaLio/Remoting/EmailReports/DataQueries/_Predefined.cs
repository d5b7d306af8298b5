/*
 * Fills the numeric columns of a report's data table with random sample values when the report is
 * grouped by hour, and returns that same table. It writes 24 rows, appending rows when the table
 * has fewer.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using EvbeDex.ReportEngine;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting.EmailReports.DataQueries
{
    public class _Predefined
    {
        public static DataTable GetRandomData(ReportConsoleEventArgs e)
        {
            Random rand = new Random();

            // Only an "hour" grouping, in any letter case, is filled; any other grouping returns
            // the table untouched.
            if (e.GroupBy.ToLowerInvariant() == "hour")
            {
                for (int i = 0; i < 24; i++)
                {
                   
                    // Each hour gets its own generator, seeded from the shared one scaled by the
                    // hour number.
                    Random randomIn = new Random((i+1) * rand.Next());
                    Random randomOut = new Random((i+1) * rand.Next() + 50);

                    for (int c = 0; c < e.DataTbl.Columns.Count; c++)
                    {
                        if (e.DataTbl.Columns[c].DataType == typeof(double) || e.DataTbl.Columns[c].DataType == typeof(int))
                        {
                            // A coin flip picks the range for each cell: 0–149 or 0–399.
                            if (randomIn.Next(0, 2) == 1)
                                try
                                {
                                    e.DataTbl.Rows[i][c] = randomIn.Next(0, 150);
                                }
                                catch
                                {
                                    // Indexing a missing row throws, so a new row is appended with
                                    // only column c set. For example, with an empty table and two
                                    // numeric columns, column 0 appends row 0, and column 1 then
                                    // writes into that row.
                                    DataRow dr = e.DataTbl.NewRow();
                                    dr[c] = randomIn.Next(0, 150);
                                    e.DataTbl.Rows.Add(dr);
                                }
                            else
                                try
                                {
                                    e.DataTbl.Rows[i][c] = randomIn.Next(0, 400);
                                }
                                catch
                                {
                                    DataRow dr = e.DataTbl.NewRow();
                                    dr[c] = randomIn.Next(0, 400);
                                    e.DataTbl.Rows.Add(dr);
                                }
                        }
                    }
                }
            }

            return e.DataTbl;
        }
    }
}
