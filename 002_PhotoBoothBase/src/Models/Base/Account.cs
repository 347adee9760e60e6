/*
 * Represents a customer account row with contact, address and email template fields, loaded and
 * persisted through BaseItem. The id and GUID constructors pass the key to the base constructor
 * and then call Load<Account> with it. Save and Delete hand the instance and the acting user to
 * BaseItem's static helpers. GetByUser reads the accounts linked to one user through a stored
 * procedure.
 */
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Interfaces;
using System;
using System.Collections.Generic;
namespace PhotoBooth.Base.Models.Base
{
    public class Account : BaseItem, IAddress
    {
        [FieldSize(100)]
        public string Name { get; set; }
        [FieldSize(100)]
        public string WebsiteURL { get; set; }
        [FieldSize(100)]
        public string ContactEmail { get; set; }
        [FieldSize(20)]
        public string PhoneNumber { get; set; }
        [FieldSize(100)]
        public string Address1 { get; set; }
        [FieldSize(100)]
        public string Address2 { get; set; }
        [FieldSize(100)]
        public string City { get; set; }
        [FieldSize(50)]
        public string State { get; set; }
        [FieldSize(12)]
        public string PostalCode { get; set; }
        /// <summary>
        /// Holds the GUID of a User row, not its numeric id; null leaves the account without a
        /// primary user.
        /// </summary>
        [TableReference(typeof(User), "GUID")]
        public Guid? PrimaryUserID { get; set; }
        [TableReference(typeof(Location), "GUID")]
        public Guid? PrimaryLocationID { get; set; }
        [FieldSize(256)]
        public string EmailSubject { get; set; }
        [FieldSize(FieldSizeAttribute.MaxLength)]
        public string EmailBody { get; set; }

        #region Constructors
        public Account()
        {
        }

        /// <summary>
        /// The base constructor receives the GUID first, so Load&lt;Account&gt; runs only after the
        /// base part of the object is built.
        /// </summary>
        public Account(Guid guid) : base(guid)
        {
            Load<Account>(guid);
        }

        public Account(long id) : base(id)
        {
            Load<Account>(id);
        }
        #endregion

        #region Overrides
        public override void Delete(User user)
        {
            BaseItem.Delete(this, user);
        }

        public override void Save(User user)
        {
            BaseItem.Save(this, user);
        }
        #endregion

        public static List<Account> GetByUser(Guid userID)
        {
            using (var db = new DB.DBBase())
            {
                List<System.Data.SqlClient.SqlParameter> args = new List<System.Data.SqlClient.SqlParameter>()
                {
                    new System.Data.SqlClient.SqlParameter("@UserID", userID)
                };
                // Rows come from the AccountGetByUser procedure filtered by @UserID, and the
                // connection is disposed once the using block returns the list.
                return db.GetResultList<Account>("AccountGetByUser", args, null);
            }
        }
    }
}
