/*
 * Provides the shared base for stored model objects: identity and audit fields, plus static
 * helpers that load, list, save and delete items through stored procedures named after the type.
 * When no DBBase is passed, each static helper opens its own. Get, the list helpers and Save run
 * PostLoad on every item they return. Save runs PreSave, fills identity and audit fields, calls
 * the save procedure and copies the returned row back into the caller's object with Recast.
 * Subclass constructors call Load, which fills the current instance the same way.
 * GetUpdatedFieldList and GetAuthorizedItem both work from a JSON dictionary of the object's
 * public properties.
 */
using Newtonsoft.Json;
using PhotoBooth.Base.DB;
using PhotoBooth.Base.Exceptions;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Print;
using PhotoBooth.Base.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace PhotoBooth.Base.Models
{
    public abstract class BaseItem
    {
        /// <summary>
        /// Cached users for CreatedBy and ModifiedBy, filled lazily by GetCreatedBy and
        /// GetModifiedBy or directly by SetModifiedBy.
        /// </summary>
        protected User _modifiedBy = null;
        protected User _createdBy = null;

        public abstract void Save(User user);
        public abstract void Delete(User user);

        public Guid GUID { get; set; }
        public long ID { get; set; }
        public DateTime DateCreated { get; set; }

        [TableReference(typeof(User), nameof(User.GUID))]
        public Guid? CreatedBy { get; set; }
        public DateTime DateModified { get; set; }

        [TableReference(typeof(User), nameof(User.GUID))]
        public Guid? ModifiedBy { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? DateDeleted { get; set; }

        [TableReference(typeof(User), nameof(User.GUID))]
        public Guid? DeletedBy { get; set; }

        /// <summary>
        /// Both parts must be set: a fresh object with a GUID but ID 0 still counts as not
        /// existing, so EventLog.Save treats it as an insert.
        /// </summary>
        public virtual bool Exists => ID > 0 && GUID != Guid.Empty;

        public string Type => GetType().FullName;

        /// <summary>
        /// Must be true for CreatedByUser and ModifiedByUser to resolve a User; when false they
        /// return only what is already cached, which may be null.
        /// </summary>
        public bool LoadEditors { protected get; set; }

        public User CreatedByUser => GetCreatedBy();

        public string CreatedByName => CreatedByUser?.DisplayName;

        public User ModifiedByUser => GetModifiedBy();

        public string ModifiedByName => ModifiedByUser?.DisplayName;

        /// <summary>
        /// Stays true except while GetAuthorizedItem reads this object as the child of another; it
        /// decides whether this object's own BaseItem children are expanded or dropped.
        /// </summary>
        protected bool _isTopItem = true;
        /// <summary>
        /// Property values keyed by JSON name, compared with the current state in
        /// GetUpdatedFieldList; while it is empty, that method reports no changes.
        /// </summary>
        protected readonly Dictionary<string, object> _loadedProperties = new Dictionary<string, object>();

        protected BaseItem()
        {
        }

        public BaseItem(Guid guid)
        {
            GUID = guid;
        }

        /// <summary>
        /// An id of zero or less leaves ID at 0, so Exists stays false.
        /// </summary>
        public BaseItem(long id)
        {
            if(id > 0)
            {
                ID = id;
            }
        }

        public ElementAuth Authorize(User user)
        {
            return new ElementAuth()
            {
                AuthorizedFor = user,
                IsAuthorized = true,
            };
        }

        /// <summary>
        /// Subclass hooks: PostLoad runs after every Get, list call and save, PreSave before Save
        /// fills audit fields, and PostSave on the row the save procedure returns, just before
        /// PostLoad.
        /// </summary>
        public virtual void PostLoad()
        {
        }
        public virtual void PostSave()
        {
        }
        public virtual void PreSave()
        {
        }

        /// <summary>
        /// Resolves the creator once and caches it; with LoadEditors false or no CreatedBy GUID, it
        /// returns the cached value, null on a fresh object.
        /// </summary>
        protected User GetCreatedBy()
        {
            if (LoadEditors && _createdBy == null)
            {
                if (CreatedBy != null)
                    _createdBy = new User(CreatedBy.Value);
            }

            return _createdBy;
        }

        protected User GetModifiedBy()
        {
            if (LoadEditors && _modifiedBy == null)
            {
                if (ModifiedBy != null)
                    _modifiedBy = new User(ModifiedBy.Value);
            }

            return _modifiedBy;
        }

        /// <summary>
        /// A null user leaves ModifiedBy and the cached user unchanged, but DateModified is still
        /// moved to the current UTC time.
        /// </summary>
        protected void SetModifiedBy(User user)
        {
            if(user != null)
            {
                ModifiedBy = user?.GUID;
                _modifiedBy = user;
            }
            
            DateModified = DateTime.UtcNow;
        }

        /// <summary>
        /// Only success is logged here; failures reach the log through the catch blocks in Save and
        /// Delete. EventLog overrides this to log nothing.
        /// </summary>
        public virtual void LogSaveMessage(bool success, string message = null)
        {
            if (success)
                LogUtil.Log("Save Succeeded", message, EventType.Saved);
        }

        public virtual void LogDeleteMessage(bool success, string message = null)
        {
            if (success)
                LogUtil.Log("Delete Succeeded", message, EventType.Deleted);
        }

        /// <summary>
        /// Runs PostLoad on the loaded item before the connection is disposed.
        /// </summary>
        public static T Get<T>(Guid guid) where T : BaseItem
        {
            using(DBBase db = new DBBase())
            {
                T result = DBUtil.Get<T>(db, guid);
                result.PostLoad();
                return result;
            }
        }

        public static T Get<T>(long id) where T : BaseItem
        {
            using (DBBase db = new DBBase())
            {
                T result = DBUtil.Get<T>(db, id);
                result.PostLoad();
                return result;
            }
        }

        /// <summary>
        /// Returns whatever DBUtil.TryGet reports; the item it yields does not pass through
        /// PostLoad here.
        /// </summary>
        public static bool TryGet<T>(Guid guid, out T baseItem) where T : BaseItem
        {
            using(DBBase db = new DBBase())
            {
                if(DBUtil.TryGet<T>(db, guid, out baseItem))
                    return true;
            }

            return false;
        }

        public static bool TryGet<T>(long id, out T baseItem) where T : BaseItem
        {
            using (DBBase db = new DBBase())
            {
                if (DBUtil.TryGet<T>(db, id, out baseItem))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the loaded item's values into this instance, which is how subclass constructors
        /// such as EventLog(long) fill themselves.
        /// </summary>
        public void Load<T>(long id) where T : BaseItem
        {
            Recast(Get<T>(id));
        }

        public void Load<T>(Guid guid) where T : BaseItem
        {
            Recast(Get<T>(guid));
        }

        public static QueryResultSet<T> GetList<T>(List<ColumnSearch> filters, string sortCol, string sortDir = "DESC", int perPage = 25, int pageNum = 0, bool useExtendedData = false, string sprocName = null) where T : BaseItem
        {
            using (DBBase db = new DBBase())
            {
                return GetList<T>(db, filters, sortCol, sortDir, perPage, pageNum, useExtendedData, sprocName);
            }
        }

        /// <summary>
        /// Throws NotFoundException when TryGetList returns false.
        /// </summary>
        public static QueryResultSet<T> GetList<T>(DBBase db, List<ColumnSearch> filters, string sortCol, string sortDir = "DESC", int perPage = 25, int pageNum = 0, bool useExtendedData = false, string sprocName = null) where T : BaseItem
        {
            if (!TryGetList<T>(out QueryResultSet<T> results, db, filters, sortCol, sortDir, perPage, pageNum, useExtendedData, sprocName))
                throw new NotFoundException();

            return results;
        }

        public static bool TryGetList<T>(out QueryResultSet<T> results, List<ColumnSearch> filters, string sortCol, string sortDir = "DESC", int perPage = 25, int pageNum = 0, bool useExtendedData = false, string sprocName = null) where T : BaseItem
        {
            using (DBBase db = new DBBase())
            {
                return TryGetList<T>(out results, db, filters, sortCol, sortDir, perPage, pageNum, useExtendedData, sprocName);
            }
        }

        /// <summary>
        /// Filters and the single sort column are sent as table parameters; with sprocName omitted,
        /// the procedure is "&lt;type name&gt;ListByFilter", for example EventLogListByFilter for T
        /// = EventLog.
        /// </summary>
        public static bool TryGetList<T>(out QueryResultSet<T> results, DBBase db, List<ColumnSearch> filters, string sortCol, string sortDir = "DESC", int perPage = 25, int pageNum = 0, bool useExtendedData = false, string sprocName = null) where T : BaseItem
        {
            var whereCols = ColumnSearchTable.ToDataTable(filters);
            // The sort dictionary becomes one row whose Value holds the direction, such as
            // ColumnName "DateCreated" with Value "DESC".
            var sortCols = ColumnSearchTable.ToDataTable(new Dictionary<string, string>()
            {
                { sortCol, sortDir }
            });

            // Filled by the procedure with the total number of matches, not just the rows on this
            // page, and read after the call into TotalMatchCount.
            var outParam = new System.Data.SqlClient.SqlParameter()
            {
                ParameterName = "@TotalCount",
                SqlDbType = System.Data.SqlDbType.Int,
                Direction = System.Data.ParameterDirection.Output,
            };

            var sqlParams = new List<System.Data.SqlClient.SqlParameter>()
            {
                new System.Data.SqlClient.SqlParameter("@PageSize", perPage),
                new System.Data.SqlClient.SqlParameter("@PageNum", pageNum),
                new System.Data.SqlClient.SqlParameter("@WhereColumns", whereCols),
                new System.Data.SqlClient.SqlParameter("@SortColumns", sortCols),
                new System.Data.SqlClient.SqlParameter("@UseExtendedTable", useExtendedData),
                outParam
            };

            if (string.IsNullOrEmpty(sprocName))
            {
                sprocName = typeof(T).Name + "ListByFilter";
            }

            var resultSet = db.GetResultList<T>(sprocName, sqlParams);
            resultSet.ForEach(m => m.PostLoad());

            results = new QueryResultSet<T>()
            {
                Filters = filters,
                PageNumber = pageNum,
                PerPage = perPage,
                SortByColumn = sortCol,
                SortDirection = sortDir,
                Results = resultSet,
                TotalMatchCount = (int)outParam.Value,
            };

            return true;
        }

        public static List<T> GetAll<T>() where T : BaseItem
        {
            using(DBBase db = new DBBase())
            {
                return GetAll<T>(db);
            }
        }

        /// <summary>
        /// Calls "&lt;type name&gt;ListAll" with no parameters, for example EventLogListAll, and
        /// runs PostLoad on each row.
        /// </summary>
        public static List<T> GetAll<T>(DBBase db) where T : BaseItem
        {
            var sqlParams = new List<System.Data.SqlClient.SqlParameter>();
            string sprocName = typeof(T).Name + "ListAll";

            var resultSet = db.GetResultList<T>(sprocName, sqlParams);

            resultSet.ForEach(m => m.PostLoad());
            return resultSet;
        }

        public static T Save<T>(T item, User user) where T : BaseItem
        {
            using (DBBase db = new DBBase())
            {
                return Save<T>(db, item, user);
            }
        }

        /// <summary>
        /// Works on the caller's object: after PreSave it fills missing identity and audit values,
        /// passes the item's values to the save procedure, and copies the first returned row back
        /// into the item. Any failure is logged (except for EventLog items) and rethrown. The
        /// finally block reports the result through LogSaveMessage either way.
        /// </summary>
        internal static T Save<T>(DBBase db, T item, User user) where T : BaseItem
        {
            bool success = true;
            string errorMessage = string.Empty;

            try
            {
                item.PreSave();

                // An existing creator is kept; ModifiedBy is always overwritten, and becomes null
                // when no user is given.
                if(item.CreatedBy == null || item.CreatedBy == Guid.Empty)
                    item.CreatedBy = user?.GUID;
                item.ModifiedBy = user?.GUID;

                // New items get a GUID here, so the procedure always receives one.
                if (item.GUID == Guid.Empty)
                    item.GUID = Guid.NewGuid();

                // DateTime.MinValue is the default of an unset DateTime, so this marks a first
                // save.
                if (item.DateCreated == DateTime.MinValue)
                    item.DateCreated = DateTime.UtcNow;
                item.DateModified = DateTime.UtcNow;

                // Uses the item's runtime type rather than T, so Save<BaseItem> on an EventLog
                // still calls EventLogSave.
                string sprocName = item.Type.Split('.').Last() + "Save";

                // Parameters are discovered from the procedure, then filled from the item's
                // matching values.
                var parameters = DBUtil.GetSprocParameters(db, sprocName);
                parameters = DBBase.SetParameterValues(parameters, item);
                var results = db.GetResultList<T>(sprocName, parameters.Values.ToList());

                // An empty result counts as failure and goes through the catch block like any
                // other exception.
                if (results != null && results.Any())
                {
                    T result = results.First();
                    result.PostSave();
                    result.PostLoad();
                    item.Recast(result);
                }
                else
                {
                    throw new System.Data.DataException("The save operation did not execute properly");
                }

                StringBuilder changes = new StringBuilder();
                changes.AppendLine(JsonConvert.SerializeObject(item, Formatting.None, new JsonSerializerSettings()
                {
                    MaxDepth = 4
                }));

                return item;
            }
            catch (Exception ex)
            {
                success = false;
                errorMessage = ex.Message;
                // Exceptions from saving an EventLog are rethrown without being logged.
                if(!(item is EventLog))
                    LogUtil.LogException(ex, EventType.Error);
                throw;
            }
            finally
            {
                // On success errorMessage is still the empty string.
                item.LogSaveMessage(success, errorMessage);
            }
        }

        public static void Delete<T>(T item, User user) where T : BaseItem
        {
            using (DBBase db = new DBBase())
            {
                Delete(db, item, user);
            }
        }

        /// <summary>
        /// Calls "&lt;type name&gt;Delete" with the item's GUID and the user's GUID, or DBNull when
        /// there is no user. Errors are logged and rethrown, and LogDeleteMessage reports the
        /// result either way.
        /// </summary>
        internal static void Delete<T>(DBBase db, T item, User user) where T : BaseItem
        {
            bool success = true;
            string errorMessage = string.Empty;

            try
            {
                string sprocName = item.Type.Split('.').Last() + "Delete";
                var parameters = new List<System.Data.SqlClient.SqlParameter>()
                {
                    new System.Data.SqlClient.SqlParameter("@GUID", item.GUID),
                    new System.Data.SqlClient.SqlParameter("@UserGUID", (object)user?.GUID ?? DBNull.Value),
                };

                db.ExecuteNonQuery(sprocName, parameters);
                // Updates only this object's ModifiedBy and DateModified after the procedure
                // succeeds; IsDeleted and DateDeleted are not changed here.
                item.SetModifiedBy(user);
            }
            catch (Exception ex)
            {
                success = false;
                errorMessage = ex.Message;
                LogUtil.LogException(ex, EventType.Deleting);
                throw;

            }
            finally
            {
                item.LogDeleteMessage(success, errorMessage);
            }
        }

        /// <summary>
        /// Builds messages from the union of snapshot keys and current JSON keys: a key only in the
        /// snapshot gives "Removed value for …", a key only in the current state gives "Added value
        /// for …", and a shared key gives "Changed value for …" when the values differ.
        /// </summary>
        public List<string> GetUpdatedFieldList()
        {
            // Serializing reads every public getter, including CreatedByUser and ModifiedByUser,
            // so with LoadEditors set this can construct User objects.
            var dictSelf = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(this));
            var result = new List<string>();
            if (_loadedProperties.Count > 0)
            {
                var usedKeys = _loadedProperties.Keys.ToList();
                usedKeys.AddRange(dictSelf.Keys);

                foreach (var key in usedKeys.Distinct())
                {
                    var prettyKeyName = BaseUtil.ConvertCapLettersToWords(key);
                    var ending = "Changed";

                    var checkIsDifferent = false;
                    if (_loadedProperties.ContainsKey(key) && !dictSelf.ContainsKey(key))
                    {
                        ending = "Removed";
                        checkIsDifferent = true;
                    }
                    else if (!_loadedProperties.ContainsKey(key))
                    {
                        ending = "Added";
                        checkIsDifferent = true;
                    }
                    else
                    {
                        var original = _loadedProperties[key];
                        var newVal = dictSelf[key];

                        // Compared by their JSON text, so equal values count as unchanged.
                        if (JsonConvert.SerializeObject(original) != JsonConvert.SerializeObject(newVal))
                        {
                            checkIsDifferent = true;
                        }
                    }

                    if (checkIsDifferent)
                    {
                        result.Add($"{ending} value for {prettyKeyName}");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the object as a dictionary of its JSON properties with null properties removed.
        /// At the top level each BaseItem-valued property is replaced by that child's own
        /// dictionary; one level down, such properties are dropped. So only one level of nested
        /// items is expanded.
        /// </summary>
        public Dictionary<string, object> GetAuthorizedItem(User user)
        {
            var authed = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(this));

            var itemExceptions = new List<string>();
            
            // Reflection property names are used as dictionary keys, so they must match the JSON
            // names for Remove and replacement to take effect.
            var itemProps = GetType().GetProperties();
            foreach(var itemProp in itemProps)
            {
                var itemObj = itemProp.GetValue(this);
                var propName = itemProp.Name;

                if (itemExceptions.Contains(propName))
                {
                    authed.Remove(propName);
                    continue;
                }

                BaseItem propItem = itemObj as BaseItem;
                if (propItem != null)
                {
                    // This marks the child as nested while it is read, so its own BaseItem
                    // children are removed rather than expanded.
                    propItem._isTopItem = false;

                    if(_isTopItem)
                        authed[propName] = propItem.GetAuthorizedItem(user);
                    else
                        authed.Remove(propName);
                    // Resets the child so a later top-level call on it expands its own children
                    // again.
                    propItem._isTopItem = true;

                }
                else if(itemObj == null)
                {
                    // Removing a key that is absent is a no-op.
                    authed.Remove(propName);
                }
            }

            return authed;
        }

        /// <summary>
        /// Changes only the given item in memory: quantity 3 on a never-printed item leaves
        /// PrintCount 1 and CopiesPrinted 3.
        /// </summary>
        protected void Print(IPrintable item, int quantity)
        {
            item.PrintCount += 1;
            item.LastPrinted = DateTime.UtcNow;
            item.CopiesPrinted += quantity;
        }

        /// <summary>
        /// The GUID's 32 hex digits with the dashes removed.
        /// </summary>
        protected string GetEncryptionToken()
        {
            return GUID.ToString().Replace("-", "");
        }

        /// <summary>
        /// Copies with hidden fields included; RecastUtil does the work.
        /// </summary>
        public void Recast(object obj)
        {
            this.Recast(obj, false);
        }

        public void Recast(object obj, bool ignoreHiddenFields)
        {
            RecastUtil.Recast(this, obj, ignoreHiddenFields);
        }
    }
}
