/*
 * Serves as a contract resolver for TemplateComponentConverter's concrete deserialization. It
 * withholds the converter from non-abstract TemplateComponent types so the default object reader
 * runs for them instead of re-entering the converter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace PhotoBooth.Base.Models.Template
{
    public class TemplateComponentSpecifiedConcreteClassConverter : DefaultContractResolver
    {
        protected override JsonConverter ResolveContractConverter(Type objectType)
        {
            if (typeof(TemplateComponent).IsAssignableFrom(objectType) && !objectType.IsAbstract)
                return null; // pretend TemplateComponentConverter is not specified (thus avoiding a stack overflow)
            return base.ResolveContractConverter(objectType);
        }
    }
}
