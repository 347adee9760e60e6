/*
 * Describes an item's placement by four corner strings in "x,y" form, with a shared position
 * covering 0 to 100 on both axes.
 */
using System;

namespace PhotoBooth.Base.Photos
{
    public class ItemPosition
    {
        public long Index { get; set; }
        public string PosTopLeft { get; set; }
        public string PosTopRight { get; set; }
        public string PosBotLeft { get; set; }
        public string PosBotRight { get; set; }

        public ItemPosition()
        {

        }

        /// <summary>
        /// One shared static instance; changing its properties changes it for every reader.
        /// </summary>
        public static ItemPosition FullContainer = new ItemPosition()
        {
            Index = 0,
            PosTopLeft = "0,0",
            PosBotLeft = "0,100",
            PosBotRight = "100,100",
            PosTopRight = "100,0",
        };
    }
}
