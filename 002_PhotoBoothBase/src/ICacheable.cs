/*
 * Contract for objects with a parent cache key, a dirty flag, and a Cache call whose seconds
 * argument is optional.
 */
namespace PhotoBooth.Base
{
    public interface ICacheable
    {

        CacheKey ParentItem { get; }

        bool IsDirty { get; set; }


        void Cache(double? cacheSeconds = null);

    }
}
