/*
 * Points to a photo by source and position. A Dynamic lookup indexes the photos supplied for
 * rendering, and a Template lookup indexes the template's own photos. The default Index of -1
 * matches nothing.
 */
using System;

namespace PhotoBooth.Base.Models.Template
{
    public class PhotoLookup
    {
        public PhotoLookupType Type { get; set; }

        public int Index { get; set; } = -1;

        public PhotoLookup(PhotoLookupType type, int index)
        {
            Type = type;
            Index = index;
        }

        public PhotoLookup() { }

        /// <summary>
        /// These are shared mutable instances. Passing one to TemplateInfo.GetNextPhoto or
        /// GetPreviousPhoto would shift its Index for every later user.
        /// </summary>
        public static PhotoLookup FirstDynamic = new PhotoLookup { Index = 0, Type = PhotoLookupType.Dynamic };
        public static PhotoLookup FirstTemplate = new PhotoLookup { Index = 0, Type = PhotoLookupType.Template };

    }
}
