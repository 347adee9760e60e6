/*
 * Identifies a cached item by its numeric ID and the full name of its runtime type, rendered as
 * "Type.ID". A PhotoBooth.Base.Models.Photo with ID 42 gives "PhotoBooth.Base.Models.Photo.42",
 * and None gives "System.Exception.-1".
 */
using Newtonsoft.Json.Linq;
using PhotoBooth.Base.API;
using PhotoBooth.Base.Models;
using System;
using System.Collections.Concurrent;

namespace PhotoBooth.Base
{
    public struct CacheKey
    {
        public static CacheKey None = new CacheKey(-1, typeof(Exception));

        public CacheKey(BaseItem item)
        {
            this.ID = item.ID;
            this.Type = item.GetType().FullName;
        }

        public CacheKey(long id, Type type)
        {
            this.ID = id;
            this.Type = type.FullName;
        }

        public long ID { get; set; }

        public string Type { get; set; }

        public string GetKey()
        {
            return this.ToString();
        }

        public override string ToString()
        {
            return this.Type + "." + this.ID;
        }
    }
}
