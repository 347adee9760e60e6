/*
 * Keeps a salt string per GUID in the database and exposes it as bytes. The GUID constructor fills
 * the instance only when the load procedure returns exactly one row, so a missing salt leaves
 * Exists false instead of throwing. Create generates a new salt, sets the GUID and inserts the
 * row. GetBytes converts the string with Encoding.Default and caches the result.
 */
using PhotoBooth.Base.Models.Interfaces;
using PhotoBooth.Base.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace PhotoBooth.Base.Models.Base
{
    /// <summary>
    /// Do not call this object outside of AuthUtil scope
    /// </summary>
    public class SuperSalty
    {
        public Guid GUID { get; set; }
        public string RawBytes { get; set; }
        private byte[] _bytes;

        public bool Exists
        {
            get
            {
                return !string.IsNullOrEmpty(RawBytes);
            }
        }
        public SuperSalty()
        {
        }

        public SuperSalty(Guid guid) : this()
        {
            using (var db = new DB.DBBase())
            {
                List<SqlParameter> args = new List<SqlParameter>()
                {
                    new SqlParameter("@GUID", guid)
                };
                var res = db.GetResultList<SuperSalty>("SuperSaltyLoad", args, null);
                // No exception on zero or several rows; callers check Exists.
                if (res.Count == 1)
                {
                    Utils.RecastUtil.Recast(this, res.First(), false);
                }
            }
        }
        public void Create(Guid guid)
        {
            RawBytes = AuthUtil.GenerateSalt();
            GUID = guid;
            using (var db = new DB.DBBase())
            {
                List<SqlParameter> args = new List<SqlParameter>()
                {
                    new SqlParameter("@GUID", GUID),
                    new SqlParameter("@RawBytes", RawBytes)
                };
                db.ExecuteNonQuery("SuperSaltyCreate", args);
            }
        }
        public byte[] GetBytes()
        {
            // Returns null while RawBytes is empty; after the first conversion, later changes to
            // RawBytes are not reflected.
            if (_bytes == null && !string.IsNullOrEmpty(RawBytes))
            {
                _bytes = Encoding.Default.GetBytes(RawBytes);
            }
            return _bytes;
        }
    }
}
