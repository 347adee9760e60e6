/*
 * Contract for items that carry a non-nullable location ID.
 */
using System;

namespace PhotoBooth.Base.Models.Interfaces
{
    public interface ILocationOwned
    {
        Guid LocationID { get; set; }
    }
}
