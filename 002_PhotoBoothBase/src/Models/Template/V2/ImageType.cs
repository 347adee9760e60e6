/*
 * Two image kinds, Dynamic 0 and Static 1, with no converter attribute applied.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PhotoBooth.Base.Models.Template.V2
{ 
    public enum ImageType
    {
        Dynamic,
        Static
    }
}
