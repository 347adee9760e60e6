/*
 * Represents one typed photo setting parsed from a URL query string, with numeric conversions of
 * its value.
 */
using System;
using System.Collections.Generic;

namespace PhotoBooth.Base.Photos
{
    public class PhotoOption
    {
        public PhotoOptionType Type { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// Gives the same "Type=Value" form that FromQuerystring reads.
        /// </summary>
        public override string ToString()
        {
            return Type.ToString() + "=" + Value;
        }

        /// <summary>
        /// Parses with the current culture and throws on text that is not a number.
        /// </summary>
        public double ToDouble()
        {
            return Double.Parse(Value);
        }

        public int ToInt()
        {
            return Int32.Parse(Value);
        }

        /// <summary>
        /// Needs an absolute URI, or the Uri constructor throws. Each "&amp;" part is split on "=":
        /// parts with no "=" or an unknown type name are skipped, and only the text after the first
        /// "=" is kept, so "a=b=c" yields "b". Values are not URL-decoded. A URL with no query
        /// returns an empty list.
        /// </summary>
        public static List<PhotoOption> FromQuerystring(string path)
        {
            Uri uri = new Uri(path);
            var query = uri.Query.TrimStart('?');

            var options = new List<PhotoOption>();
            string[] queryOptions = query.Split('&');
            foreach(string queryOption in queryOptions)
            {
                string[] optionParts = queryOption.Split('=');
                PhotoOptionType optionType;
                if (optionParts.Length > 1 && Enum.TryParse<PhotoOptionType>(optionParts[0], out optionType))
                {
                    options.Add(new PhotoOption()
                    {
                        Type = optionType,
                        Value = optionParts[1],
                    });
                }
            }

            return options;
        }
    }
}
