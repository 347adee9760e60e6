/*
 * Five photo option keys with implicit values 0 to 4 and no converter attribute.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace PhotoBooth.Base.Photos
{
    public enum PhotoOptionType
    {
        Width,
        Height,
        MaxWidth,
        MaxHeight,
        Zoom
    }
}
