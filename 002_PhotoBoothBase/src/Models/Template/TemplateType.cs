/*
 * TemplateType is written to JSON by name. TemplateVersion starts at 1 and has no converter
 * attribute, so its default value 0 matches no named member.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PhotoBooth.Base.Models.Template
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TemplateType
    {
        SmallScreen,
        LargeScreen,
        Print
    }
    public enum TemplateVersion
    {
        V1 = 1,
        V2 = 2
    }
}
