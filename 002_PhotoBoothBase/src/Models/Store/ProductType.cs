/*
 * Six product kinds with fixed values 0 to 5, written to JSON by name through StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PhotoBooth.Base.Models.Store
{

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProductType
    {
        SinglePhoto = 0,
        MultiPhoto = 1,
        AddonItem = 2,
        FoodOrBeverage = 3,
        Clothing =4,
        Other =5
    }
}
