/*
 * Two page orientations, written to JSON by name through StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PhotoBooth.Base.Models.Print
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PrintOrientation
    {
        Portrait,
        Landscape
    }
}
