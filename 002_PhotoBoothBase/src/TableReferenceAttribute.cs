/*
 * Attribute naming a referenced table and column, with the column defaulting to "GUID". Given a
 * Type, the table name is the type's Name, without its namespace.
 */
using System;

namespace PhotoBooth.Base
{
    public class TableReferenceAttribute : Attribute
    {

        public TableReferenceAttribute(Type type, string colName = "GUID")
        {
            this.TableName = type.Name;
            this.ColumnName = colName;
        }

        public TableReferenceAttribute(string tableName, string colName = "GUID")
        {
            this.TableName = tableName;
            this.ColumnName = colName;
        }

        public string TableName { get; set; }

        public string ColumnName { get; set; }
    }
}
