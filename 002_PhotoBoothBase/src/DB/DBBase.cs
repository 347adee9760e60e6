using Newtonsoft.Json;
using PhotoBooth.Base.Models;
using PhotoBooth.Base.Utils;
using PreMailer.Net.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace PhotoBooth.Base.DB
{
	/// <summary>
	/// DBBase is a helper for database access. It can be used to 
	/// 1. Call stored procedure or raw SQL without returning results
	/// 2. Call stored procedure or raw SQL that returns a single result into a datatable
	/// 3. Call stored procedure or raw SQL and create a .net style object model out of the result
	/// 4. Call stored procedure parameters and figure out, based on the method being invoked, what the sqlparameters should be without the caller of the method
	///		having to specify them. It parses them through reflection
	/// </summary>
	public class DBBase : IDisposable
	{
		/// <summary>
		/// Set once in a constructor, so every call on this instance goes to the same database.
		/// </summary>
		private readonly string _connectionString = string.Empty;


		/// <summary>
		/// Seconds, applied as CommandTimeout to every command this class builds.
		/// </summary>
		public int Timeout { get; set; } = 60;

		public DBBase()
        {
			// Reads the "NOEDB" connection string from the "DB:Connections" configuration section.
			_connectionString = ConfigUtil.GetConnectionString("NOEDB", true, "DB:Connections");
		}

		public DBBase(string connStr)
		{
			_connectionString = connStr;
		}

		/// <summary>
		/// Runs the text as SQL rather than as a procedure name, with no parameters.
		/// </summary>
		public int ExecuteRawSQL(string toExec)
        {
			return ExecuteNonQuery(toExec, null, CommandType.Text);
		}

		public int ExecuteNonQuery(string procName)
		{
			return ExecuteNonQuery(procName, null);
		}

		public int ExecuteNonQuery(string procName, List<SqlParameter> parameters)
		{
			return ExecuteNonQuery(procName, parameters, CommandType.StoredProcedure);
		}

		/// <summary>
		/// Opens and closes its own connection per call, so nothing stays open between calls.
		/// Returns rows affected, or -1 as ADO.NET reports for statements that affect none.
		/// </summary>
		public int ExecuteNonQuery(string procName, List<SqlParameter> parameters, CommandType commandType)
        {
			int retVal = -1;

			using (SqlConnection conn = new SqlConnection(_connectionString))
            {
				conn.Open();
				// 1. Define the command
				using (SqlCommand command = new SqlCommand(procName, conn) { CommandTimeout = this.Timeout })
				{
					command.CommandType = commandType;

					// Null and empty lists both mean no parameters.
					if (parameters != null && parameters.Count > 0)
					{
						command.Parameters.AddRange(parameters.ToArray());
					}

					retVal = command.ExecuteNonQuery();
				}
			}

			return retVal;
        }

		public int Count(string procName)
		{
			return Count(procName, null);
		}

		/// <summary>
		/// Reads every row into memory just to count it, so the cost grows with the result size.
		/// </summary>
		public int Count(string procName, List<SqlParameter> parameters)
		{
			var data = ExecuteReaderIntoTable(procName, parameters);
			return data.Rows.Count;
		}

		public DataTable ExecuteReaderIntoTable(string procName)
		{
			return ExecuteReaderIntoTable(procName, null);
		}

		/// <summary>
		/// Prepares a datatable of selected records, utilizing the given STORED PROCEDURE (string procName) with the given STORED PROC PARAMETERS (List<SqlParameter> parameters)
		/// </summary>
		/// <param name="procName">Stored proc name</param>
		/// <param name="parameters">List of procedure parameters</param>
		/// <returns>A datatable of results</returns>
		public DataTable ExecuteReaderIntoTable(string procName, List<SqlParameter> parameters)
		{
			var retVal = new DataTable(procName);

			using (SqlConnection conn = new SqlConnection(_connectionString))
			{
				conn.Open();
				// 1. Define the command
				using (SqlCommand command = new SqlCommand(procName, conn) { CommandTimeout = this.Timeout })
				{
					// Always treated as a stored procedure; raw SQL passed here would be read as a
					// procedure name.
					command.CommandType = CommandType.StoredProcedure;

					if (parameters != null && parameters.Count > 0)
					{
						command.Parameters.AddRange(parameters.ToArray());
					}

					using (var reader = command.ExecuteReader())
					{
						for (var i = 0; i < reader.FieldCount; i++)
						{
							// Columns are typed object, so any value, DBNull included, fits
							// without conversion.
							var col = new DataColumn(reader.GetName(i), typeof(object));
							retVal.Columns.Add(col);
						}

						//Load the rows returned from reader
						while (reader.Read())
						{
							var row = retVal.NewRow();
							var fieldList = new List<object>();

							for (var i = 0; i < reader.FieldCount; i++)
							{
								fieldList.Add(reader[i]);
							}

							// Row values keep the reader's column order.
							row.ItemArray = fieldList.ToArray();

							retVal.Rows.Add(row);
						}
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// An incredibly unreliable method of getting and creating typed SQL Parameter objects to invoke on a stored procedure as 
		/// some procedure names use different parameter names for parameters than the columns they populate, moreover in release 1.0.9
		/// typed SQL parameter definition functionality was added in the GetResultList<T> and ExecuteReaderIntoTable calls
		/// </summary>
		/// <param name="procName"></param>
		/// <returns></returns>
		public Dictionary<string, SqlParameter> GetSprocParameters(string procName)
		{
			// Keys are the parameter names as returned, including any leading "@".
			var retVal = new Dictionary<string, SqlParameter>();

			var sqlParam = new SqlParameter("@ProcName", procName);

			string strProc = "GetStoredProcedureParameters";

			var sqlParams = new List<SqlParameter>()
			{
				sqlParam,
			};

			using (var dt = ExecuteReaderIntoTable(strProc, sqlParams))
			{
				foreach (DataRow row in dt.Rows)
				{
					var p = new SqlParameter()
					{
						ParameterName = row["PARAMETER_NAME"].ToString(),
						SqlDbType = (SqlDbType)Enum.Parse(typeof(SqlDbType), row["DATA_TYPE"].ToString(), true)
					};

					var maxLength = row["CHARACTER_MAXIMUM_LENGTH"];
					int size;
					// Non-character types give DBNull here, which fails TryParse and leaves Size
					// unset.
					if (maxLength != null && int.TryParse(maxLength.ToString(), out size))
					{
						p.Size = size;
					}

					retVal.Add(p.ParameterName, p);
				}
			}

			return retVal;
		}

		/// <summary>
		/// Sets PARAMETER VALUES with the given INSTANCE's PROPERTY VALUES
		/// utilizing GetPropValue and taking into account the PROPERTY TYPE 
		/// </summary>
		/// <param name="parameters"></param>
		/// <param name="instance"></param>
		/// <returns></returns>
		public static Dictionary<string, SqlParameter> SetParameterValues(Dictionary<string, SqlParameter> parameters, object instance)
		{
			//since values come in as objects, we need to type determine the passed value before setting it
			foreach (var kvp in parameters)
			{
				// "@Name" looks up property "Name"; a null value is sent as DBNull so the
				// parameter is still passed.
				kvp.Value.Value = instance.GetPropValue(kvp.Key.Replace("@",string.Empty), kvp.Value.Size) ?? DBNull.Value;
			}

			return parameters;
		}

		/// <summary>
		/// method to prepare a list of T objects on a given STORED PROCEDURE (string procName) with the given STORED PROC PARAMETERS (List<SqlParameter> parameters)
		/// </summary>
		/// <typeparam name="T">Result type (and stored proc) needed by POS</typeparam>
		/// <param name="procName">Stored Procedure</param>
		/// <param name="parameters">Stored Procedure Parameters</param>
		/// <returns></returns>
		public List<T> GetResultList<T>(string procName, List<SqlParameter> parameters, List<PropertyInfo> specificPropertiesToLoad = null)
		{
			// Always runs procName as a stored procedure.
			return GetResultList<T>(procName, parameters, true, specificPropertiesToLoad);
		}

		/// <summary>
		/// Utilized when handling calling SQL and Stored Procedures in a similar way
		/// </summary>
		/// <typeparam name="T">The type to read into</typeparam>
		/// <param name="sqlText">Raw SQL or stored proc text based on isSPROC</param>
		/// <param name="parameters">Parameters being passed in</param>
		/// <param name="isSproc">If the text should be handled like raw sql -- results cannot be the same as a sproc</param>
		/// <param name="specificPropertiesToLoad">A collection of properties to set</param>
		/// <returns></returns>
		internal List<T> GetResultList<T>(string sqlText, List<SqlParameter> parameters, bool isSproc, List<PropertyInfo> specificPropertiesToLoad = null)
		{
			var retVal = new List<T>();

			var type = typeof(T);

			using (SqlConnection conn = new SqlConnection(_connectionString))
			{
				conn.Open();
				// 1. Define the command
				using (SqlCommand command = new SqlCommand(sqlText, conn) { CommandTimeout = this.Timeout })
				{
					try
					{
						command.CommandType = isSproc ? CommandType.StoredProcedure : CommandType.Text;

						if (parameters != null && parameters.Count > 0)
						{
							command.Parameters.AddRange(parameters.ToArray());
						}

						using (var reader = command.ExecuteReader())
						{
							var columnHelper = new List<KeyValuePair<string, Type>>();
							var colMappings = new Dictionary<string, Type>();

							for (var i = 0; i < reader.FieldCount; i++)
							{
								columnHelper.Add(new KeyValuePair<string, Type>(reader.GetName(i), reader.GetFieldType(i)));
							}

							// I don't like the hashtable logic to false set the SetValuesObject's member properties to null
							// besides, it just doesn't work because we're strongly typing a generic list of objects.
							// instead we'll build a kind of compatibility matrix to ensure we only build stuff into the correct objects
							foreach (var kvp in columnHelper)
							{
								// Throws on duplicate column names, so result sets must not repeat
								// a column.
								colMappings.Add(kvp.Key, kvp.Value);
							}

							var colValues = new List<Dictionary<string, object>>();

							while (reader.Read())
							{
								var currRecord = new Dictionary<string, object>();
								for (int i = 0; i < colMappings.Count; i++)
								{
									// Relies on dictionary key order matching column order, since
									// the value is read by ordinal i.
									currRecord.Add(colMappings.Keys.ElementAt(i), reader.GetValue(i));
								}

								colValues.Add(currRecord);
							}

							// T needs a public parameterless constructor; one instance is built
							// only to read its property list.
							var instance = Activator.CreateInstance(typeof(T));
							var props = instance.GetType().GetProperties();
							foreach (var prop in props)
							{
								if (colMappings.ContainsKey(prop.Name))
								{
									var def = colMappings[prop.Name];
									var curr = prop.PropertyType;

									// Drops a column whose type neither equals the property type
									// nor is its generic argument, unless the property is an enum
									// or a nullable enum.
									if ((def != curr && (curr.GenericTypeArguments != null && !curr.GenericTypeArguments.Contains(def)) && !curr.IsEnum // if the underlying types don't match
										)
										&& (!curr.IsGenericType || (curr.GenericTypeArguments == null || !curr.GenericTypeArguments.Any() || !curr.GenericTypeArguments.First().IsEnum)))
									{
										// get rid of anything not present in temporary return type because it is simply incompatible and when it's set it causes a fail to cast exception
										colMappings.Remove(prop.Name);
									}
								}
								else
								{
									// get rid of anything not present in temporary return type because it is simply incompatible and when it's set it causes a fail to cast exception
									colMappings.Remove(prop.Name);
								}
							}

							// Rows are mapped after the reader has been fully buffered.
							foreach (var cv in colValues)
							{
								var iter = Activator.CreateInstance(type ?? typeof(T));

								// A non-empty specificPropertiesToLoad restricts mapping to those
								// properties; still only ones with a surviving column are set.
								var props2 = (specificPropertiesToLoad != null && specificPropertiesToLoad.Any()) ? specificPropertiesToLoad : type.GetProperties().ToList();

								foreach (var prop in props2
									.Where(p => p != null && colMappings.ContainsKey(p.Name))
									)
                                {
									var val = cv[prop.Name];
                                    // DBNull and read-only properties are skipped, leaving the
                                    // property at its default.
                                    if (val != null && !(val is DBNull) && prop.SetMethod != null)
                                    {
                                        if ((prop.PropertyType.GenericTypeArguments.Any() && prop.PropertyType.GenericTypeArguments.First().IsEnum) || prop.PropertyType.UnderlyingSystemType.IsEnum)
                                        {
                                            var callType = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType.UnderlyingSystemType;
                                            // A number of any integral type is read as the enum's
                                            // value; a string is matched by name.
                                            if (Enum.IsDefined(callType, val is string ? val : Enum.ToObject(callType, val)))
                                            {
                                                prop.SetValue(iter, Enum.Parse(callType, val.ToString()));
                                            }
                                            else
                                            {
                                                prop.SetValue(iter, Activator.CreateInstance(prop.PropertyType));
                                            }
                                        }
                                        else
                                        {
                                            prop.SetValue(iter, val);
                                        }
                                    }
                                }

								retVal.Add((T)iter);
							}
						}
					}
					finally
					{
						// Clears the parameters so the caller's SqlParameter objects can be added
						// to another command.
						command?.Parameters?.Clear();
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// External wrapper method to get a connection object for usage in external callers
		/// </summary>
		/// <returns></returns>
		public SqlConnection GetConnection()
		{
			// Returned open; the caller owns it and must dispose it.
			SqlConnection conn = new SqlConnection(_connectionString);
			conn.Open();
			return conn;
		}

        /// <summary>
        /// No connection is held between calls, so there is nothing to release here.
        /// </summary>
        public void Dispose()
        {
			// not iDisposable patterned but this gets rid of senslessly strict compiler warnings and we aren't keeping a persistent connection anyway
			System.GC.SuppressFinalize(this);
        }
    }
}
