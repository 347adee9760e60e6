/*
 * Four length units with implicit values 0 to 3 and no converter attribute.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PhotoBooth.Base
{
    public enum SizeUnit
    {
        Inches,
        Centimeters,
        Feet,
        Meters
    }
}
