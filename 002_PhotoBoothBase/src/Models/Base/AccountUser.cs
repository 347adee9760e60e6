/*
 * Links one user to one account and keeps that user's permissions as a JSON string in
 * RawPermissions. GetPermissions parses that string lazily into a cached UserPermissions object,
 * and Save writes the object back as JSON together with both keys through a stored procedure. The
 * two-key constructor loads the matching row into the new instance and throws when the pair is not
 * found. Delete removes the row and clears both the raw string and the cache.
 */
using Newtonsoft.Json;
using PhotoBooth.Base.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using static PhotoBooth.Base.Models.Base.AccountUser;

namespace PhotoBooth.Base.Models.Base
{
    public class AccountUser : IAccountOwned
    {
        [TableReference(typeof(Account), "GUID")]
        public Guid AccountID { get; set; }
        [TableReference(typeof(User), "GUID")]
        public Guid UserID { get; set; }

        /// <summary>
        /// Cache for GetPermissions; once built it is reused, so changing RawPermissions later has
        /// no effect until the cache is cleared, and only Delete clears it.
        /// </summary>
        private UserPermissions _perms;
        public UserPermissions Permissions
        {
            get
            {
                return GetPermissions();
            }
        }
        [FieldSize(FieldSizeAttribute.MaxLength)]
        public string RawPermissions { get; set; }
        public UserPermissions GetPermissions()
        {
            if (_perms == null)
            {
                // An empty or null string yields default flags, where only ViewAccess is true.
                _perms = string.IsNullOrEmpty(RawPermissions) ? new UserPermissions() : new UserPermissions(RawPermissions);
            }
            return _perms;
        }
        public void Save()
        {
            using (var db = new DB.DBBase())
            {
                // Permissions is serialized rather than RawPermissions, so a row loaded with no
                // permission string is saved with the default flags.
                List<SqlParameter> args = new List<SqlParameter>()
                {
                    new SqlParameter("@AccountID", AccountID),
                    new SqlParameter("@UserID", UserID),
                    new SqlParameter("@RawPermissions", JsonConvert.SerializeObject(Permissions))
                };
                db.ExecuteNonQuery("AccountUserSave", args);
            }
        }

        public void Delete()
        {
            using (var db = new DB.DBBase())
            {
                List<SqlParameter> args = new List<SqlParameter>()
                {
                    new SqlParameter("@AccountID", AccountID),
                    new SqlParameter("@UserID", UserID)
                };
                db.ExecuteNonQuery("AccountUserDelete", args);
                RawPermissions = null;
                _perms = null;
            }
        }

        public AccountUser()
        {
        }

        public AccountUser(Guid accountID, Guid userID) : this()
        {
            using (var db = new DB.DBBase())
            {
                List<SqlParameter> args = new List<SqlParameter>()
                {
                    new SqlParameter("@AccountID", accountID),
                    new SqlParameter("@UserID", userID)
                };
                var res = db.GetResultList<AccountUser>("AccountUserLoad", args, null);
                // Zero rows and more than one row both end in the exception below.
                if (res.Count==1)
                {
                    Utils.RecastUtil.Recast(this, res.First(), false);
                }
                else
                {
                    throw new Exception("Account User not found");
                }
            }
        }
    }
}
