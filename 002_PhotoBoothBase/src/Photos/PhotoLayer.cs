/*
 * Groups a layer's color and position with the items drawn in it, each with its own type, content
 * and position.
 */
using System.Collections.Generic;
using System.Drawing;

namespace PhotoBooth.Base.Photos
{
    public class PhotoLayer
    {
        public ItemColor Color { get; set; }
        public ItemPosition Position { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is not null unless a caller sets it so.
        /// </summary>
        public List<PhotoLayerItem> Items { get; set; } = new List<PhotoLayerItem>();
    }

    public class PhotoLayerItem
    {
        public PhotoLayerItemType ItemType { get; set; }
        public object Content { get; set; }
        public ItemPosition Position { get; set; }
    }
}
