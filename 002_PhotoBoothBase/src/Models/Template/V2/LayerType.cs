/*
 * Four layer kinds, written to JSON by name; the same set as TemplateComponentType, with Image in
 * place of Photo.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PhotoBooth.Base.Models.Template.V2
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LayerType
    {
        ColorBlock,
        Image,
        TextBlock,
        QRCode
    }
}
