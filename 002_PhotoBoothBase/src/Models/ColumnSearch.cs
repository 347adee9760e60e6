/*
 * Turns column filters into the DataTable that list procedures receive as table-valued parameters.
 * ColumnSearch holds one column name, value and match type. ColumnSearchTable writes one row per
 * search, and also builds rows from a name-to-value dictionary with a Contains match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace PhotoBooth.Base.Models
{
    public class ColumnSearch
    {
        public string Column { get; set; }
        public string Value { get; set; }
        public DataMatchType Match { get; set; }

        public ColumnSearch()
        {

        }

        /// <summary>
        /// The value is stored as its ToString text; a null value stays null.
        /// </summary>
        public ColumnSearch(string column, object value, DataMatchType match = DataMatchType.Contains) : this(column, value?.ToString(), match)
        {
            
        }

        public ColumnSearch(string column, string value, DataMatchType match = DataMatchType.Contains)
        {
            Column = column;
            Value = value;
            Match = match;
        }
    }

    public class ColumnSearchTable
    {
        public List<ColumnSearch> Columns { get; private set; }

        public ColumnSearchTable(List<ColumnSearch> cols)
        { 
            Columns = cols;
        }

        public DataTable ToDataTable()
        {
            return ToDataTable(Columns);
        }

        /// <summary>
        /// Every pair gets a Contains match, including the sort column and direction pair built by
        /// BaseItem.TryGetList.
        /// </summary>
        public static List<ColumnSearch> GetColumnSearchColumns(Dictionary<string, string> cols)
        {
            List<ColumnSearch> res = new List<ColumnSearch>();
            foreach(var col in cols)
            {
                res.Add(new ColumnSearch()
                {
                    Column = col.Key,
                    Value = col.Value,
                    Match = DataMatchType.Contains
                });
            }

            return res;
        }

        public static DataTable ToDataTable(Dictionary<string, string> cols)
        {
            return ToDataTable(GetColumnSearchColumns(cols));
        }

        /// <summary>
        /// A null list still yields the four-column table with no rows. MatchType is stored as the
        /// enum's integer value. No row value is written to QueryValue.
        /// </summary>
        public static DataTable ToDataTable(IEnumerable<ColumnSearch> cols)
        {
            DataTable tbl = new DataTable();

            tbl.Columns.Add("ColumnName", typeof(string));
            tbl.Columns.Add("MatchType", typeof(int));
            tbl.Columns.Add("Value", typeof(string));
            tbl.Columns.Add("QueryValue", typeof(string));

            if(cols != null)
            {
                foreach (var col in cols)
                {
                    var newRow = tbl.NewRow();
                    newRow["ColumnName"] = col.Column;
                    newRow["MatchType"] = (int)col.Match;
                    newRow["Value"] = col.Value;

                    tbl.Rows.Add(newRow);
                }
            }

            return tbl;
        }
    }
}
