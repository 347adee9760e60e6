/*
 * A location record owned by an account. The id and guid constructors load the stored row, and
 * Save and Delete hand the record and the acting user to the shared BaseItem routines.
 */
using PhotoBooth.Base.Models.Interfaces;
using System;

namespace PhotoBooth.Base.Models.Base
{
    /// <summary>
    /// A place of an account where photos are taken and printed.
    /// </summary>
    public class Location : BaseItem, IAccountOwned
    {
        [FieldSize(100)]
        public string Name { get; set; }
        [FieldSize(256)]
        public string DescriptiveName { get; set; }
        /// <summary>
        /// Holds the owning Account's GUID, not its numeric id.
        /// </summary>
        [TableReference(typeof(Account), "GUID")]
        public Guid AccountID { get; set; }

        #region Constructors
        /// <summary>
        /// Id 0 with nothing loaded: a new record not yet saved.
        /// </summary>
        public Location() : base(0)
        {
        }

        public Location(long id) : base(id)
        {
            Load<Location>(id);
        }

        public Location(Guid guid) : base(guid)
        {
            Load<Location>(guid);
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
    }
}
