/*
 * Represents an account's printer, optionally tied to a location, whose supported paper sizes are
 * kept as a semicolon-separated string. Sizes parses that string once into a cached, deduplicated
 * list and PreSave writes the list back, so edits to the list persist on save. Static
 * stored-procedure helpers look printers up by account or location and read or set a location's
 * default. A static concurrent dictionary caches printers: Save updates it, and GetDefault reads
 * it before going to the database.
 */
using PhotoBooth.Base.Exceptions;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace PhotoBooth.Base.Models.Print
{
    public class Printer : BaseItem, ILocationOptional, IAccountOwned
    {
        [FieldSize(128)]
        public string Name { get; set; }
        [FieldSize(128)]
        public string Alias { get; set; }
        [FieldSize(40)]
        public string IPAddress { get; set; }
        [FieldSize(50)]
        public PrinterType PaperType { get; set; }
        [TableReference(typeof(Location), "GUID")]
        public Guid? LocationID { get; set; }
        [TableReference(typeof(Account), "GUID")]
        public Guid AccountID { get; set; }
        public bool IsDefault { get; set; }
        public bool IsActive { get; set; } = true;
        /// <summary>
        /// Parsed by GetSizes; each entry is height x width, as PrintSize reads it.
        /// </summary>
        [FieldSize(FieldSizeAttribute.MaxLength)]
        public string RawSizes { get; set; } = "4x6";
        public List<PrintSize> Sizes => GetSizes();

        /// <summary>
        /// Cache behind Sizes; once filled it is not rebuilt when RawSizes changes.
        /// </summary>
        private List<PrintSize> _sizes;

        #region Constructors
        public Printer() : base(0)
        {
        }

        public Printer(long id) : base(id)
        {
            Load<Printer>(id);
        }

        public Printer(Guid guid) : base(guid)
        {
            Load<Printer>(guid);
        }
        #endregion

        #region Overrides
        public override void Delete(User user)
        {
            BaseItem.Delete(this, user);
        }

        public override void PreSave()
        {
            base.PreSave();
            // Duplicates are already removed, so sizes "4x6" and "5x7" plus a repeated "4x6" are
            // written as "4x6;5x7"; an empty list writes an empty string.
            RawSizes = string.Join(";", Sizes.Select(s => s.ToString()));
        }

        private List<PrintSize> GetSizes()
        {
            try
            {
                if (_sizes == null && !string.IsNullOrEmpty(RawSizes))
                {
                    // One bad entry makes the whole parse fail; for example, "4x6;abc" throws on
                    // the second piece.
                    _sizes = RawSizes.Split(';').Select(s => new PrintSize(s)).ToList();
                }
            }
            catch
            {
                // Any parse failure replaces every size with the single 4x6 size, which PreSave
                // then stores.
                _sizes = new List<PrintSize>() { new PrintSize("4x6")};
            }
                
            // If RawSizes is empty and nothing was parsed, the list is empty.
            return _sizes = PrintSize.GetDistinct(_sizes ?? new List<PrintSize>());
        }

        public bool MatchSize(double aspectRatio)
        {
            // Both sides are rounded to two decimals before comparing, so 1.4999 rounds to 1.5 and
            // matches a 4x6 size (6 / 4 = 1.5); an empty Sizes list gives false.
            double aspectRounded = Math.Round(aspectRatio, 2);
            foreach (var s in Sizes)
            {
                double sRounded = Math.Round(s.AspectRatio, 2);
                if (aspectRounded == sRounded)
                {
                    return true;
                }
            }
            return false;
        }

        public override void Save(User user)
        {
            if (string.IsNullOrEmpty(Alias) && !string.IsNullOrEmpty(Name))
            {
                Alias = Name;
            }
            BaseItem.Save(this, user);
            // The cache entry for this GUID is replaced when the printer is marked default and is
            // added when none exists yet, so a non-default printer is cached on its first save but
            // not overwritten afterwards.
            bool hasDef = _defPrinters.ContainsKey(GUID);
            if (IsDefault || !hasDef)
            {
                if (hasDef)
                {
                    _defPrinters[GUID] =  this;
                }
                else
                {
                    _defPrinters.TryAdd(GUID, this);
                }
            }
        }
        #endregion

        #region Stored Procedures
        public static List<Printer> GetByAccount(Guid accountGUID)
        {
            List<SqlParameter> args = new List<SqlParameter>()
            {
                new SqlParameter("@AccountID", accountGUID)
            };
            using (DB.DBBase db = new DB.DBBase())
            {
                return db.GetResultList<Printer>("PrinterGetByAccount", args, null);
            }
        }

        public static List<Printer> GetByLocation(Guid locationGUID, bool activeOnly = true)
        {
            List<SqlParameter> args = new List<SqlParameter>() 
            { 
                new SqlParameter("@LocationID", locationGUID) 
            };
            using (var db = new DB.DBBase())
            {
                var res = db.GetResultList<Printer>("PrinterGetByLocation", args, null);
                if (activeOnly)
                {
                    // With activeOnly set, both inactive and deleted printers are dropped;
                    // otherwise only deleted ones are dropped.
                    res.RemoveAll(p => !p.IsActive || p.IsDeleted);
                }
                else
                {
                    res.RemoveAll(p => p.IsDeleted);
                }
                return res;
            }
        }

        public static Printer GetDefaultByLocation(Guid locationGUID)
        {
            List<SqlParameter> args = new List<SqlParameter>()
            {
                new SqlParameter("@LocationID", locationGUID)
            };
            using (DB.DBBase db = new DB.DBBase())
            {
                var res = db.GetResultList<Printer>("PrinterGetDefaultByLocation", args, null);
                // Zero rows and several rows both end in NotFoundException, so a location with two
                // default printers also fails.
                if (res.Count == 1)
                {
                    return res.First();
                }
                else
                {
                    throw new NotFoundException($"No default printer found");
                }
            }
        }

        public static bool SetDefaultByLocation(Guid locationGUID, Guid defPrinterGUID)
        {
            List<SqlParameter> args = new List<SqlParameter>()
            {
                new SqlParameter("@LocationID", locationGUID),
                new SqlParameter("@PrinterID", defPrinterGUID)
            };
            using (DB.DBBase db = new DB.DBBase())
            {
                var res = db.ExecuteNonQuery("PrinterSetDefaultByLocation", args);
                // True when the procedure reports at least one affected row.
                return res > 0;
            }
        }
        #endregion

        /// <summary>
        /// Static and shared by every instance and thread, which is why a concurrent dictionary is
        /// used; Save and GetDefault add entries under the printer's GUID.
        /// </summary>
        static ConcurrentDictionary<Guid, Printer> _defPrinters = new ConcurrentDictionary<Guid, Printer>();

        public static Printer GetDefault(Guid locationGUID)
        {
            // Looks up the given GUID first; on a miss, GetDefaultByLocation may throw
            // NotFoundException, and the printer it finds is stored under the printer's own GUID.
            if (_defPrinters.ContainsKey(locationGUID))
            {
                return _defPrinters[locationGUID];
            }
            var def = GetDefaultByLocation(locationGUID);
            _defPrinters.TryAdd(def.GUID, def);
            return def;
        }
    }
}
