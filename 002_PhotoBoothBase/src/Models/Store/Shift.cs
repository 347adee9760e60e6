/*
 * Represents a work session at a location, open from creation until closed. Close marks the object
 * closed in memory and records the closure through the ShiftClose procedure, while Open reopens it
 * and saves it through the generic save. GetStatistics turns the rows of the GetShiftStatistics
 * result into a name-to-value dictionary, and the two list helpers return a location's shifts,
 * newest first and capped at 25.
 */
using Newtonsoft.Json.Linq;
using PhotoBooth.Base.DB;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Interfaces;
using PhotoBooth.Base.Models.Query;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;

namespace PhotoBooth.Base.Models.Store
{
    /// <summary>
    /// This class represents a "shift" that a specified user works
    /// This class will keep track of how much money was taken in, total payments and total orders for the shift as a whole
    /// </summary>
    public class Shift : BaseItem, ILocationOwned
    {
        /// <summary>
        /// Indicates when this shift was opened
        /// </summary>
        public DateTime DateOpened { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Indicates when this shift was closed
        /// If this is set - shift is no longer active
        /// </summary>
        public DateTime? DateClosed { get; set; }

        /// <summary>
        /// Kept together with DateClosed: Close sets false with a close time, Open sets true and
        /// clears the time.
        /// </summary>
        public bool IsOpen { get; set; } = true;

        [TableReference(typeof(PhotoBooth.Base.Models.Base.Location), "GUID")]
        public Guid LocationID { get; set; }

        public Shift() : base() { }

        public Shift(long id) : base(id)
        {
            this.Load<Shift>(id);
        }

        public Shift(Guid guid) : base(guid)
        {
            this.Load<Shift>(guid);
        }

        public override void Delete(User user)
        {
            BaseItem.Delete<Shift>(this, user);
        }

        public override void Save(User user)
        {
            BaseItem.Save<Shift>(this, user);
        }

        /// <summary>
        /// Only the in-memory flags and the procedure call are involved; Save is not called, and a
        /// null user is sent as DBNull.
        /// </summary>
        public void Close(User user)
        {
            this.IsOpen = false;
            this.DateClosed = DateTime.UtcNow;

            using (var db = new DBBase())
            {
                db.ExecuteNonQuery("ShiftClose", new List<SqlParameter>()
                {
                    new SqlParameter("@GUID", this.GUID),
                    new SqlParameter("@UserGUID", user?.GUID ?? (object)DBNull.Value)
                });
            }
        }

        public void Open(User user)
        {
            this.IsOpen = true;
            this.DateClosed = null;
            Save(user);
        }

        /// <summary>
        /// Column 0 of each row becomes the key and column 1 the value, e.g. a row ("Orders", 12)
        /// gives stats["Orders"] = 12; Dictionary.Add throws on a repeated key.
        /// </summary>
        public Dictionary<string, object> GetStatistics()
        {
            Dictionary<string, object> stats = new Dictionary<string, object>();

            using (var db = new DBBase())
            {
                var result = db.ExecuteReaderIntoTable("GetShiftStatistics", new List<SqlParameter>()
                {
                    new SqlParameter("@GUID", this.GUID)
                });
                foreach (DataRow row in result.Rows)
                {
                    stats.Add(row.ItemArray[0]?.ToString(), row.ItemArray[1]);
                }
            }

            return stats;
        }

        /// <summary>
        /// Matches IsOpen and the location only, returning at most 25 shifts, newest DateOpened
        /// first.
        /// </summary>
        public static List<Shift> GetOpenByLocation(Guid locationID)
        {
            var q = BaseItem.GetList<Shift>(new List<ColumnSearch>()
            {
                new ColumnSearch("IsOpen", true, DataMatchType.ExactMatch),
                new ColumnSearch("LocationID", locationID, DataMatchType.ExactMatch)
            }, "DateOpened", "DESC", 25);
            return q.Results;
        }

        /// <summary>
        /// Matches non-deleted shifts of the location, open or closed, in the same order and with
        /// the same cap of 25.
        /// </summary>
        public static List<Shift> GetAllByLocation(Guid locationID)
        {
            var q = BaseItem.GetList<Shift>(new List<ColumnSearch>()
            {
                new ColumnSearch("IsDeleted", false, DataMatchType.ExactMatch),
                new ColumnSearch("LocationID", locationID, DataMatchType.ExactMatch)
            }, "DateOpened", "DESC", 25);
            return q.Results;
        }
    }
}
