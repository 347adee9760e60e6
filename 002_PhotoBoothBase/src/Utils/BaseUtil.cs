using Newtonsoft.Json;
using PhotoBooth.Base.Models;
using PhotoBooth.Base.Models.Template;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace PhotoBooth.Base.Utils
{
    /// <summary>
    /// Small helpers shared by the models, the data layer and the API client; several are
    /// extension methods on object and string.
    /// </summary>
    public static class BaseUtil
    {
        private const string _tokenChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        private const string _codeChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        /// <summary>
        /// A random letters-and-digits token, e.g. for session tokens and reset codes.
        /// </summary>
        public static string GenerateToken(int length)
        {
            return GetRandomChars(length, _tokenChars);
        }

        /// <summary>
        /// A random upper-case code without the look-alike characters 0, O, 1 and I, for codes a
        /// person types.
        /// </summary>
        public static string GetRandomString(int length)
        {
            return GetRandomChars(length, _codeChars);
        }

        private static string GetRandomChars(int length, string chars)
        {
            var bytes = new byte[length];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }

            return new string(bytes.Select(b => chars[b % chars.Length]).ToArray());
        }

        public static string ReverseString(string text)
        {
            var chars = text.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        /// <summary>
        /// "DateCreated" gives "Date Created" and "IPFlagged" gives "IP Flagged".
        /// </summary>
        public static string ConvertCapLettersToWords(string text)
        {
            return Regex.Replace(text ?? string.Empty, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
        }

        /// <summary>
        /// A hex colour such as #fff or #5bfd00, or a known colour name such as Red.
        /// </summary>
        public static bool IsValidHTMLColor(string color)
        {
            return IsValidHexColor(color) || (!string.IsNullOrEmpty(color) && Color.FromName(color).IsKnownColor);
        }

        public static bool IsValidHexColor(string color)
        {
            return color != null && Regex.IsMatch(color, "^#([0-9a-fA-F]{3}|[0-9a-fA-F]{6})$");
        }

        /// <summary>
        /// Replaces each {{TOKEN}} with the value the template info gives it.
        /// </summary>
        public static string ReplaceTextContent(string text, PhotoTemplate template, TemplateInfo info)
        {
            return ReplaceTokenValues(text, info.GetReplaceTokens(template));
        }

        /// <summary>
        /// Replaces each {{TOKEN}} with the value the photo gives it; without a photo the values are
        /// empty.
        /// </summary>
        public static string ReplaceTextContent(string text, PhotoTemplate template, Photo photo)
        {
            return ReplaceTokenValues(text, ReplaceTokens.GetAllTokens().ToDictionary(t => t.Key, t => t.Value.GetValue(photo)));
        }

        private static string ReplaceTokenValues(string text, Dictionary<string, object> values)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            foreach (var kvp in values)
            {
                text = text.Replace("{{" + kvp.Key + "}}", kvp.Value?.ToString() ?? string.Empty);
            }

            return text;
        }

        /// <summary>
        /// The MIME type for the file's extension, e.g. image/jpeg for a .jpg.
        /// </summary>
        public static string GetContentType(string path)
        {
            return MimeMapping.GetMimeMapping(path);
        }

        /// <summary>
        /// Reads a request value, which is either JSON text or a plain string, as T. A value that
        /// cannot be read gives default(T), or throws when throwOnError is set.
        /// </summary>
        public static T GetObjectAsType<T>(object obj, bool throwOnError)
        {
            try
            {
                if (obj is string text)
                {
                    try
                    {
                        return JsonConvert.DeserializeObject<T>(text);
                    }
                    catch (JsonException)
                    {
                        return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
                    }
                }

                return (T)obj;
            }
            catch (Exception)
            {
                if (throwOnError)
                {
                    throw;
                }

                return default(T);
            }
        }

        /// <summary>
        /// True for the types PropsUtil.BaseTypes lists; false for null.
        /// </summary>
        public static bool IsBaseType(this object obj)
        {
            return obj != null && IsBaseType(obj.GetType());
        }

        public static bool IsBaseType(Type type)
        {
            return PropsUtil.BaseTypes.Contains(type);
        }

        public static bool IsList(this object obj)
        {
            return obj is IList;
        }

        public static bool IsDictionary(this object obj)
        {
            return obj is IDictionary;
        }

        /// <summary>
        /// The object's public readable properties by name.
        /// </summary>
        public static Dictionary<string, object> GetPropertiesAsDictionary(this object obj)
        {
            return obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => p.GetValue(obj));
        }

        /// <summary>
        /// A property's value as a procedure parameter: enums by name, strings cut to size when
        /// size is positive, and null for a property the object lacks.
        /// </summary>
        public static object GetPropValue(this object obj, string name, int size)
        {
            var value = obj.GetType().GetProperty(name)?.GetValue(obj);
            if (value is Enum)
            {
                value = value.ToString();
            }

            if (value is string text && size > 0 && text.Length > size)
            {
                value = text.Substring(0, size);
            }

            return value;
        }

        /// <summary>
        /// The text of an HTML fragment, without tags and with entities decoded.
        /// </summary>
        public static string StripHTML(this string html)
        {
            return WebUtility.HtmlDecode(Regex.Replace(html ?? string.Empty, "<[^>]*>", string.Empty));
        }
    }
}
