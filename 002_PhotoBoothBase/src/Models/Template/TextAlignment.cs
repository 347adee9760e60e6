/*
 * Three text alignments, written to JSON by name through StringEnumConverter.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace PhotoBooth.Base.Models.Template
{ 
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }
}
