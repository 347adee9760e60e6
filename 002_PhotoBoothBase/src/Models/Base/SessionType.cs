/*
 * Two session kinds with fixed values: User 0 and Location 1.
 */
using PhotoBooth.Base.Exceptions;
using PhotoBooth.Base.Utils;
using System.Data.SqlClient;
using static System.Net.Mime.MediaTypeNames;

namespace PhotoBooth.Base.Models.Base
{
    public enum SessionType
    {
        User = 0,
        Location =1
    }
}
