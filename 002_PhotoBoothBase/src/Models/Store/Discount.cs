using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Interfaces;
using PhotoBooth.Base.Models.Print;
using PhotoBooth.Base.Models.Query;
using PhotoBooth.Base.Models.Template;
using PhotoBooth.Base.Utils;

namespace PhotoBooth.Base.Models.Store
{
    /// <summary>
    /// Used for grouping and pairing products
    /// </summary>
    public class Discount : Later
    {
    }
}
