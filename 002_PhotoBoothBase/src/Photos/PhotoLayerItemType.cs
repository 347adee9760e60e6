/*
 * Two layer item kinds, Text 0 and Image 1, with no converter attribute.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhotoBooth.Base.Utils;

namespace PhotoBooth.Base.Photos
{
    public enum PhotoLayerItemType
    {
        Text,
        Image
    }
}
