/*
 * Contract for items whose account ID is nullable, unlike IAccountOwned.
 */
using System;

namespace PhotoBooth.Base.Models.Interfaces
{
    public interface IAccountOptional
    {
        Guid? AccountID { get; set; }
    }
}
