using Newtonsoft.Json;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Query;
using System;
using System.Collections.Generic;

namespace PhotoBooth.Base.Models.Store
{
    /// <summary>
    /// An order's items live as JSON in RawItems, mirroring the cart layout.
    /// </summary>
    public class Order : BaseItem
    {
        /// <summary>
        /// GUID of the cart which is associated with this order.
        /// </summary>
        [TableReference(typeof(Cart), "GUID")]
        public Guid CartGUID { get; set; }

        /// <summary>
        /// If this order was made in cash; no way to verify, but useful for calculations in the future.
        /// </summary>
        public bool IsCashOrder { get; set; } = true;

        [FieldSize(FieldSizeAttribute.MaxLength)]
        public string RawItems { get; set; }

        public double Total { get; set; }

        public List<OrderItem> Items { get; set; }

        /// <summary>
        /// The empty setter keeps the property writable while the value always follows Items.
        /// </summary>
        public int ItemCount { get => Items?.Count ?? 0; set { } }

        public Order() : base()
        {
        }

        #region PreSave & PostLoad

        /// <summary>
        /// Throws if Items is null; items without a date are stamped with UTC now.
        /// </summary>
        public override void PreSave()
        {
            Items.ForEach(i => i.DateAdded = i.DateAdded ?? DateTime.UtcNow);
            RawItems = JsonConvert.SerializeObject(Items);
        }

        public override void PostLoad()
        {
            Items = JsonConvert.DeserializeObject<List<OrderItem>>(RawItems);
        }

        #endregion
        #region BaseItem Implementation

        public override void Delete(User user)
        {
            BaseItem.Delete<Order>(this, user);
        }

        public override void Save(User user)
        {
            BaseItem.Save<Order>(this, user);
        }

        #endregion
    }
}
