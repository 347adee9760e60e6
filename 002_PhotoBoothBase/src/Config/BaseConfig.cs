/*
 * Base for configuration objects that belong to an item. SetParent records the owning BaseItem's
 * ID and type, and Cache stores the object through CacheUtil.
 */
using PhotoBooth.Base.Models;
using PhotoBooth.Base.Utils;
using System;

namespace PhotoBooth.Base.Config
{
	public class BaseConfig : ICacheable
	{
		public long ParentID { get; set; }

		public Type ParentType { get; set; }

		public bool IsDirty { get; set; } = false;

		public CacheKey ParentItem
		{
			get
			{
				return new CacheKey(ParentID, ParentType);
			}
		}

		public void Cache(double? cacheSeconds = default(double?))
		{
			// The key is the parent ID plus this object's concrete type, so call SetParent first;
			// the item is cached for 14400 seconds.
			CacheUtil.CacheItem(new CacheKey(this.ParentID, this.GetType()), this, 14400d);
		}

		public void SetParent(BaseItem item)
		{
			ParentID = item.ID;
			ParentType = item.GetType();
		}
	}
}
