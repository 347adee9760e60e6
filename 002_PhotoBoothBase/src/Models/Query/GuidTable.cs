/*
 * Builds a single-column DataTable of GUIDs; the instance method simply hands its GUIDs list to
 * the static builder.
 */
using Microsoft.SqlServer.Server;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Template;
using PhotoBooth.Base.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;

namespace PhotoBooth.Base.Models.Query
{
    public class GuidTable
    {
        public List<Guid> GUIDs { get; set; }

        /// <summary>
        /// A null GUIDs list gives a table with the column but no rows.
        /// </summary>
        public DataTable ToDataTable()
        {
            return ToDataTable(GUIDs);
        }

        /// <summary>
        /// Rows follow enumeration order and duplicates are kept, one row each; a null sequence
        /// still returns the table with its GUID column defined.
        /// </summary>
        public static DataTable ToDataTable(IEnumerable<Guid> guids)
        {
            // create the table
            DataTable table = new DataTable();

            // add guid column
            table.Columns.Add("GUID", typeof(Guid));

            // if it's not empty
            if (guids != null)
            {
                // go through each guid
                // add table row to the guid column
                foreach (var guid in guids)
                {
                    var row = table.NewRow();
                    row["GUID"] = guid;
                    table.Rows.Add(row);
                }
            }

            return table;
        }
    }
}
