/*
 * Contract for items that carry a non-nullable account ID.
 */
using System;

namespace PhotoBooth.Base.Models.Interfaces
{
    public interface IAccountOwned
    {

        Guid AccountID { get; set; }
    }
}
