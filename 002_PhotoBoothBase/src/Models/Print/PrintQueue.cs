/*
 * Represents one queued print job for a printer, optionally tied to a location, whose items travel
 * as a JSON array in RawItems. PreSave turns Items into RawItems and PostLoad turns RawItems back
 * into Items, so the two only agree at those points. Static helpers fetch pending or retrying jobs
 * by printer or by location, oldest first. A cancel flag is kept per location: one procedure
 * counts cancel rows, another is run to cancel by location, and a raw delete removes the
 * location's PrintCancel rows.
 */
using Newtonsoft.Json;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace PhotoBooth.Base.Models.Print
{
    public class PrintQueue : BaseItem, ILocationOptional
    {
        [FieldSize(FieldSizeAttribute.MaxLength)]
        public string RawItems { get; set; }
        public bool IsComplete { get; set; } = false;
        [TableReference(typeof(Printer), "GUID")]
        public Guid PrinterGUID { get; set; }
        [FieldSize(30)]
        public PrintStatus Status { get; set; }
        [FieldSize(256)]
        public string StatusMessage { get; set; }
        public int Attempts { get; set; }
        /// <summary>
        /// This will get the item count
        /// </summary>
        public int ItemCount
        {
            get
            {
                return Items?.Count ?? 0;
            }
            set
            {
            }
        }
        [TableReference(typeof(Location), "GUID")]
        public Guid? LocationID { get; set; }
        #region Json Objects

        /// <summary>
        /// Starts as an empty list, so a new queue has an ItemCount of 0 before any load.
        /// </summary>
        public List<PrintQueueItem> Items { get; set; } = new List<PrintQueueItem>();
        #endregion

        #region Constructors
        public PrintQueue() : base(0)
        {
        }

        public PrintQueue(long id) : base(id)
        {
            Load<PrintQueue>(id);
        }

        public PrintQueue(Guid guid) : base(guid)
        {
            Load<PrintQueue>(guid);
        }
        #endregion

        #region Base Methods
        public override void PreSave()
        {
            RawItems = JsonConvert.SerializeObject(Items);
        }

        public override void PostLoad()
        {
            // If RawItems holds the JSON literal null, Items becomes null and ItemCount falls back
            // to 0.
            Items = JsonConvert.DeserializeObject<List<PrintQueueItem>>(RawItems);
        }

        public override void Delete(User user)
        {
            BaseItem.Delete(this, user);
        }

        public override void Save(User user)
        {
            BaseItem.Save(this, user);
        }
        #endregion

        public static List<PrintQueue> GetPendingByPrinter(Guid printerGUID)
        {
            // Status must be one of the two joined values, here "Pending|Retry" passed as a Range
            // search, and the printer GUID must match exactly; results are ordered by DateCreated
            // ascending.
            var pending = new List<string>() { PrintStatus.Pending.ToString(), PrintStatus.Retry.ToString() };
            return GetList<PrintQueue>(new List<ColumnSearch>()
            {
                new ColumnSearch("Status", string.Join("|", pending), DataMatchType.Range),
                new ColumnSearch("PrinterGUID", printerGUID, DataMatchType.ExactMatch)
            }, "DateCreated", "ASC", 10, 0, false, null).Results;
        }

        public static List<PrintQueue> GetPendingByLocation(Guid locationGUID)
        {
            var pending = new List<string>() { PrintStatus.Pending.ToString(), PrintStatus.Retry.ToString() };
            return GetList<PrintQueue>(new List<ColumnSearch>()
            {
                new ColumnSearch("Status", string.Join("|", pending), DataMatchType.Range),
                new ColumnSearch("LocationID", locationGUID, DataMatchType.ExactMatch)
            }, "DateCreated", "ASC", 10, 0, false, null).Results;
        }
        public static bool ShouldCancelPrintsAtLocation(Guid locationGUID)
        {
            using (var db = new DB.DBBase())
            {
                int cnt = db.Count("PrintQueueGetCancelsByLocation", new List<SqlParameter>()
                {
                    new SqlParameter("@LocationID", locationGUID)
                });
                // Any count of one or more gives true; for example, a count of 3 still gives just
                // true.
                return cnt > 0;
            }
        }
        public static bool CancelByLocation(Guid locationGUID)
        {
            using (var db = new DB.DBBase())
            {
                db.ExecuteNonQuery("PrintQueueCancelByLocation", new List<SqlParameter>()
                {
                    new SqlParameter("@LocationID", locationGUID)
                });
            }
            // Returns true whenever the call does not throw, because the number of affected rows
            // is not checked.
            return true;
        }
        public static void ClearCancelByLocation(Guid locationGUID)
        {
            using (var db = new DB.DBBase())
            {
                // Runs a direct DELETE on PrintCancel for the location instead of a stored
                // procedure, with the GUID written in its default hyphenated form.
                db.ExecuteRawSQL("DELETE FROM [PrintCancel] WHERE [LocationID] = '" + locationGUID + "'");
            }
        }
    }
}
