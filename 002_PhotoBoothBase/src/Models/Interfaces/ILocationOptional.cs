/*
 * Contract for items whose location ID is nullable, unlike ILocationOwned.
 */
using System;

namespace PhotoBooth.Base.Models.Interfaces
{
    public interface ILocationOptional
    {
        Guid? LocationID { get; set; }
    }
}
