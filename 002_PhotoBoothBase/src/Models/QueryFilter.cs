/*
 * An empty placeholder type with only a parameterless constructor.
 */
using PhotoBooth.Base.Models.Query;

namespace PhotoBooth.Base.Models
{
    public class QueryFilter
    {
        public QueryFilter()
        {

        }
    }
}
