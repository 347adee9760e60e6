using Newtonsoft.Json;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Interfaces;
using PhotoBooth.Base.Models.Print;
using PhotoBooth.Base.Models.Query;
using System;
using System.Linq;

namespace PhotoBooth.Base.Models.Store
{
    /// <summary>
    /// One line of an order, stored inside the order's JSON and linked back to the cart item it
    /// came from.
    /// </summary>
    public class OrderItem
    {
        public Guid? GUID { get; set; } = Guid.NewGuid();

        public DateTime? DateAdded { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Final product quantity
        /// </summary>
        public int Quantity { get; set; }

        /// <summary>
        /// GUID of the photo used in the order
        /// </summary>
        public Guid PhotoGUID { get; set; }

        /// <summary>
        /// GUID of the Cart Item this row is created from
        /// </summary>
        public Guid CartItemGUID { get; set; }

        public string ProductName { get; set; }

        public string ProductID { get; set; }

        public string ProductCategoryID { get; set; }

        public double UnitCost { get; set; }

        /// <summary>
        /// Derived, not stored separately; e.g. UnitCost 2.50 and Quantity 3 give 7.50.
        /// </summary>
        public double TotalCost { get => UnitCost * Quantity; }
    }
}
