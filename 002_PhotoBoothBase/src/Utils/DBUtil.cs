/*
 * Turns objects into SQL Server parameters and table-valued rows, and runs stored procedures by
 * naming convention. Parameter lists come from public properties whose types are in ValidDBTypes
 * or are enums. For a stored procedure, those property parameters are laid over the procedure's
 * declared parameters. The declared parameters are cached per procedure name in _sprocParameters,
 * which a 30-minute timer empties. Lookups by id call a procedure named after the type and return
 * the first row or throw NotFoundException.
 */
using System;
using PhotoBooth.Base.Exceptions;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

using PhotoBooth.Base.DB;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Utils;

namespace PhotoBooth.Base.Utils
{
    public static class DBUtil
    {
        /// <summary>
        /// This holds the same set instance as PropsUtil.BaseTypes, so any change to that set also
        /// changes which property types become columns and parameters here.
        /// </summary>
        public static readonly HashSet<Type> ValidDBTypes = PropsUtil.BaseTypes;

        static DBUtil() {
            // The cache is keyed by the procedure name exactly as callers pass it. "dbo.UserSave"
            // and "UserSave" are therefore separate entries, even though both query metadata for
            // "UserSave".
            _sprocParameters = new ConcurrentDictionary<string, Dictionary<string, SqlParameter>>();
            // The cache is cleared every 30 minutes.
            _sprocParameterCleaner = new System.Timers.Timer(TimeSpan.FromMinutes(30).TotalMilliseconds);
            // The timer raises Elapsed on a thread-pool thread while other threads may be reading
            // the cache. A ConcurrentDictionary lets the Clear run alongside those reads.
            _sprocParameterCleaner.Elapsed += CleanParameterList;
            _sprocParameterCleaner.AutoReset = true;
            _sprocParameterCleaner.Start();
        }

        /// <summary>
        /// Empties the whole cache, so the next call for each procedure queries its metadata again.
        /// Any exception is swallowed so that nothing thrown here escapes on the timer thread.
        /// </summary>
        private static void CleanParameterList(object sender, EventArgs e) {
            try {
                _sprocParameters?.Clear();
            } catch { }
        }

        private static ConcurrentDictionary<string, Dictionary<string, SqlParameter>> _sprocParameters;
        private static System.Timers.Timer _sprocParameterCleaner;

        /// <summary>
        /// Builds the schema from T's public properties, ordered by name. Because of the sort, a
        /// class declaring Name then Id still gets columns Id, Name. Only properties whose type is
        /// in ValidDBTypes, or is an enum, become columns. Enums become int columns. MaxLength
        /// stays at its default of -1, so the filler never truncates strings for this table.
        /// </summary>
        public static DataTable GetObjectDataTable<T>(IEnumerable<T> items) {
            var table = new DataTable();
            foreach (var prop in typeof(T).GetProperties().OrderBy(x => x.Name)) {
                var propType = prop.PropertyType;

                if (ValidDBTypes.Contains(propType) || propType.IsEnum) {
                    var propActualType = propType.IsEnum ? typeof(int) : propType;
                    var column = new DataColumn(prop.Name);

                    // A Nullable<T> property only gets here if ValidDBTypes contains that exact
                    // nullable type, because a nullable enum is not IsEnum. DataTable cannot use
                    // Nullable<int> as a column type, so the column takes the underlying int and
                    // is marked AllowDBNull.
                    if (propType.IsGenericType && propType.GetGenericTypeDefinition() == typeof(Nullable<>)) {
                        column.AllowDBNull = true;
                        column.DataType = propType.GenericTypeArguments.FirstOrDefault();
                    } else {
                        column.DataType = propActualType;
                    }

                    table.Columns.Add(column);
                }
            }

            return GetObjectDataTable(table, items);
        }

        /// <summary>
        /// Takes its schema from the live table instead of from T. Items are then matched to
        /// columns by property name, and properties with no column are ignored.
        /// </summary>
        internal static DataTable GetObjectDataTable<T>(DBBase db, string tableName, IEnumerable<T> items) {
            var table = new DataTable();

            using (var conn = db.GetConnection()) {
                // TOP 0 returns no rows, only the result-set metadata that GetSchemaTable reads.
                // The table name is placed straight into the SQL text.
                using (var cmd = new SqlCommand($@"SELECT TOP 0 * FROM {tableName}", conn)) {
                    using (var reader = cmd.ExecuteReader()) {
                        var schemaTable = reader.GetSchemaTable();
                        foreach (DataRow row in schemaTable.Rows) {
                            var column = new DataColumn {
                                ColumnName = row["ColumnName"].ToString(),
                                DataType = (Type)row["DataType"],
                            };

                            // Only string columns get a length limit. For example, an nvarchar(50)
                            // column gets MaxLength 50, and the filler then cuts a 60-character
                            // value to its first 50 characters.
                            if (column.DataType == typeof(string) || column.DataType.IsSubclassOf(typeof(string))) {
                                column.MaxLength = (int?)row["ColumnSize"] ?? -1;
                            }

                            table.Columns.Add(column);
                        }
                    }
                }
            }

            return GetObjectDataTable(table, items);
        }

        /// <summary>
        /// Shared row filler for both schema sources. A null or empty items list returns the table
        /// with its columns and no rows.
        /// </summary>
        private static DataTable GetObjectDataTable<T>(DataTable dt, IEnumerable<T> items) {
            if (dt.Columns.Count == 0) {
                throw new Exception("No columns added to the table");
            }

            if ((items != null) && items.Any()) {
                foreach (var item in items) {
                    var row = dt.NewRow();
                    // Looks up each column by name in the item's property dictionary. A column
                    // with no matching key is left unset in the new row.
                    var itemProps = item.GetPropertiesAsDictionary();

                    foreach (DataColumn col in dt.Columns) {
                        if (itemProps.ContainsKey(col.ColumnName)) {
                            // A null property value is stored as DBNull.Value, which is how
                            // DataRow represents a missing value.
                            var value = itemProps[col.ColumnName] ?? DBNull.Value;

                            if (value is string) {
                                var result = value?.ToString() ?? string.Empty;
                                // Truncation happens only when MaxLength is positive. That
                                // excludes -1, the DataColumn default, which the reflection-built
                                // schema keeps.
                                if ((result.Length > col.MaxLength) && (col.MaxLength > 0)) {
                                    value = result.Substring(0, col.MaxLength);
                                }
                            }

                            row[col] = value;
                        }
                    }

                    dt.Rows.Add(row);
                }
            }

            return dt;
        }

        /// <summary>
        /// Combines the reflection-built table with a Structured SqlParameter, ready to pass as a
        /// table-valued parameter.
        /// </summary>
        public static SqlParameter GetDataTableParameter<T>(string paramName, IEnumerable<T> items) {
            var table = GetObjectDataTable(items);
            return GetTableStructuredParameter(paramName, table);
        }

        public static SqlParameter GetTableStructuredParameter(string paramName, DataTable table) {
            return new SqlParameter(paramName, table) {
                SqlDbType = SqlDbType.Structured,
            };
        }

        /// <summary>
        /// Builds a single "Value" column of type string, which is the DataColumn default when no
        /// type is given. Each item becomes one row, with duplicates and nulls kept.
        /// </summary>
        public static DataTable GetCustomTypeStringListTable(IEnumerable<string> items) {
            var table = new DataTable();
            table.Columns.Add("Value");

            foreach (var itm in items) {
                var newRow = table.NewRow();
                newRow.ItemArray = new object[] { itm };
                table.Rows.Add(newRow);
            }

            return table;
        }

        /// <summary>
        /// Uses the runtime type's public properties in reflection order, without sorting. Each
        /// parameter is named "@" plus the property name.
        /// </summary>
        public static List<SqlParameter> GetParameterListFromObject(object item) {
            if (item == null) {
                throw new Exception("The item must not be null");
            }

            var parm = new List<SqlParameter>();
            var itemProps = item.GetType().GetProperties();

            foreach (var prop in itemProps) {
                var propType = prop.PropertyType;

                if (ValidDBTypes.Contains(propType) || propType.IsEnum) {
                    var propValue = prop.GetValue(item);
                    // Enums are sent as their member name, for example "Active", not as the int
                    // used by the DataTable path.
                    if (prop.PropertyType.IsEnum) {
                        propValue = propValue.ToString();
                    }

                    // A null property value is kept as a null Value here. GetParameterOverlay
                    // converts it to DBNull.
                    parm.Add(new SqlParameter($"@{prop.Name}", propValue));
                }
            }

            return parm;
        }

        /// <summary>
        /// Returns whatever db.ExecuteNonQuery returns for the overlaid parameter list.
        /// </summary>
        internal static int ExecuteNonReaderSproc(DBBase db, string sproc, object item) {
            var parms = GetParameterOverlay(db, item, sproc);
            return db.ExecuteNonQuery(sproc, parms);
        }

        internal static Dictionary<string, SqlParameter> GetSprocParameters(DBBase db, string procName) {
            // Drops any schema prefix for the metadata query, so "dbo.UserSave" becomes
            // "UserSave". The cache still uses the full procName.
            var proc = procName.Contains(".") ? procName.Substring((procName.LastIndexOf(".") + 1)) : procName;
            Dictionary<string, SqlParameter> parms;

            // On a cache hit, each cached parameter is passed through RecastUtil.Recast into a new
            // dictionary, so callers never receive the cached dictionary itself. On a miss, the
            // freshly built dictionary is returned as it is.
            if (_sprocParameters.TryGetValue(procName, out var pCache)) {
                var retParms = new Dictionary<string, SqlParameter>();

                foreach (var p in pCache) {
                    var newP = RecastUtil.Recast<SqlParameter>(p.Value);
                    retParms.Add(p.Key, newP);
                }

                return retParms;
            }

            parms = new Dictionary<string, SqlParameter>();
            var procNameP = new SqlParameter("@ProcName", proc);

            using (var dt = db.ExecuteReaderIntoTable("GetStoredProcedureParameters", new List<SqlParameter>() { procNameP })) {
                foreach (DataRow row in dt.Rows) {
                    var parm = new SqlParameter() {
                        ParameterName = row["PARAMETER_NAME"].ToString(),
                    };
                    // A type name with no SqlDbType member, such as numeric, leaves the type to
                    // follow the value.
                    if (Enum.TryParse(row["DATA_TYPE"].ToString(), true, out SqlDbType dbType)) {
                        // The parse ignores case, so a DATA_TYPE of "nvarchar" maps to
                        // SqlDbType.NVarChar.
                        parm.SqlDbType = dbType;
                    }

                    var length = row["CHARACTER_MAXIMUM_LENGTH"];
                    // A DBNull length turns into an empty string and fails to parse, leaving Size
                    // unset. A -1 length parses and sets Size to -1.
                    if (length != null && int.TryParse(length.ToString(), out var size)) {
                        parm.Size = size;
                    }

                    // A repeated PARAMETER_NAME would make Add throw.
                    parms.Add(parm.ParameterName, parm);
                }
            }

            // If another thread cached this name first, TryAdd leaves that entry in place. This
            // call still returns its own dictionary.
            _sprocParameters.TryAdd(procName, parms);
            return parms;
        }

        internal static List<SqlParameter> GetParameterOverlay(DBBase db, object item, string sproc) {
            var sprocParms = GetSprocParameters(db, sproc);
            var bizParms = GetParameterListFromObject(item);

            var parms = new List<SqlParameter>();
            foreach (var param in sprocParms) {
                var bizParm = bizParms.FirstOrDefault(p => p.ParameterName == param.Key);
                // A null property value gets the declared SqlDbType, because a DBNull value
                // carries no type of its own. Non-null values keep the type inferred from their
                // value.
                if (bizParm != null && bizParm.Value == null) {
                    bizParm.Value = DBNull.Value;
                    bizParm.SqlDbType = param.Value.SqlDbType;
                }

                parms.Add(bizParm ?? new SqlParameter(param.Key, DBNull.Value));
            }

            return parms;
        }

        /// <summary>
        /// Turns a false result from TryGet into a NotFoundException.
        /// </summary>
        internal static T Get<T>(DBBase db, Guid guid) {
            if (!TryGet<T>(db, guid, out T element)) {
                throw new NotFoundException();
            }
            
            return element;
        }

        internal static T Get<T>(DBBase db, long id) {
            if (!TryGet<T>(db, id, out T element)) {
                throw new NotFoundException();
            }

            return element;
        }

        internal static bool TryGet<T>(DBBase db, Guid guid, out T element) {
            return TryGet(db, new SqlParameter("@GUID", guid), out element);
        }

        internal static bool TryGet<T>(DBBase db, long id, out T element) {
            return TryGet(db, new SqlParameter("@ID", id), out element);
        }

        private static bool TryGet<T>(DBBase db, SqlParameter idParm, out T element) {
            var name = typeof(T).Name;
            var idType = idParm.DbType == DbType.Guid ? "GUID" : "ID";
            var sprocGetById = $"{name}GetBy{idType}";

            var results = db.GetResultList<T>(sprocGetById, new List<SqlParameter> { idParm });

            if (results.Any()) {
                element = results.First();
                return true;
            }

            element = default;
            return false;
        }
    }
}
