/*
 * Four template component kinds, written to JSON by name through StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PhotoBooth.Base.Models.Template
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TemplateComponentType
    {
        ColorBlock,
        Photo,
        TextBlock,
        QRCode
    }
}
