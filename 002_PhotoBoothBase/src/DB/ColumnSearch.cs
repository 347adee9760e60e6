/*
 * Describes one column filter for a list query: the column, the value to compare it against and
 * how the two should match.
 */
using System;
using System.Data.SqlClient;

namespace PhotoBooth.Base.DB
{
    public class ColumnSearch
    {
        public string Column { get; set; }
        public string Value { get; set; }
        public DataMatchType Match { get; set; }

        public enum DataMatchType { Ignore = -1, Exclude = -2, Contains = 0, ExactMatch = 1, Range = 2 }
    }
}
