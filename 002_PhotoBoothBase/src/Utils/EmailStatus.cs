/*
 * Email states with fixed values: New 0, Sent 1, Error 2 and Success 3.
 */
using System.Net.Mail;
using PhotoBooth.Base.Exceptions;
using PhotoBooth.Base.Models;
using PhotoBooth.Base.Models.Base;

namespace PhotoBooth.Base.Utils
{
    public enum EmailStatus
    {
        New = 0,
        Sent = 1,
        Error = 2,
        Success = 3
    }
}
