/*
 * Match modes with fixed integers: Contains 0, ExactMatch 1, Range 2, and the negative values
 * Ignore -1 and Exclude -2.
 */
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Utils;
using System;
using static System.Net.Mime.MediaTypeNames;

namespace PhotoBooth.Base.Models
{
    public enum DataMatchType
    {
        Ignore = -1,
        Exclude = -2,
        Contains = 0,
        ExactMatch = 1,
        Range = 2
    }
}
