using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;

namespace PhotoBooth.Base.Models.Template
{
    /// <summary>
    /// Converter Class that will change the type based on the "ComponentType" parameter passed in
    /// </summary>
    public class TemplateComponentConverter : JsonConverter
    {
        /// <summary>
        /// Settings that allow specified converter
        /// </summary>
        private static JsonSerializerSettings SubclassConversion =
            new JsonSerializerSettings
            {
                ContractResolver = new TemplateComponentSpecifiedConcreteClassConverter()
            };

        /// <summary>
        /// Defines which type can be converted into another type.
        /// </summary>
        /// <param name="objectType">objectType</param>
        /// <returns>True or false</returns>
        public override bool CanConvert(Type objectType)
        {
            // Only the abstract base type is matched, so concrete subtypes deserialize normally.
            return objectType == typeof(TemplateComponent);
        }

        /// <summary>
        /// Tells if this class can be written to json. 
        /// </summary>
        /// <returns>True or false</returns>
        public override bool CanWrite
        {
            // Writing falls back to the default serializer.
            get { return false; }
        }

        /// <summary>
        /// Read the Json
        /// </summary>
        /// <param name="reader">reader</param>
        /// <param name="objectType">objectType</param>
        /// <param name="existingValue">existingValue</param>
        /// <param name="serializer">serializer</param>
        /// <returns>An object to be annotated into json</returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject item = JObject.Load(reader);
            // A missing or unknown ComponentType throws.
            if (!Enum.TryParse<TemplateComponentType>(item["ComponentType"]?.ToString(), out TemplateComponentType ct))
            {
                throw new Exception("Unknown ComponentType");
            }
            switch (ct)
            {
                case TemplateComponentType.ColorBlock:
                    // The resolver that skips this converter stops the subtype from recursing back
                    // in here.
                    return JsonConvert.DeserializeObject<ColorTemplateComponent>(item.ToString(), SubclassConversion);
                case TemplateComponentType.Photo:
                    return JsonConvert.DeserializeObject<PhotoTemplateComponent>(item.ToString(), SubclassConversion);
                case TemplateComponentType.TextBlock:
                    return JsonConvert.DeserializeObject<TextTemplateComponent>(item.ToString(), SubclassConversion);
                case TemplateComponentType.QRCode:
                    return JsonConvert.DeserializeObject<QRCodeComponent>(item.ToString(), SubclassConversion);
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Write Json (not supported)
        /// </summary>
        /// <param name="writer">writer</param>
        /// <param name="value">value</param>
        /// <param name="serializer">serializer</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
