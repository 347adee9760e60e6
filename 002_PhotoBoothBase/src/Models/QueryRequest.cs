/*
 * Holds settable paging, column-filter and sort settings for a query over items of type T, plus a
 * UseExtendedTable switch. Filters starts as an empty list, so callers can add to it without a
 * null check.
 */
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Utils;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace PhotoBooth.Base.Models
{
    public class QueryRequest<T>
    {
        public int PerPage { get; set; }
        public int PageNumber { get; set; }
        public List<ColumnSearch> Filters { get; set; } = new List<ColumnSearch>();
        public string SortByColumn { get; set; }
        public string SortDirection { get; set; }
        public bool UseExtendedTable { get; set; }

        public QueryRequest()
        {
        }
    }
}
