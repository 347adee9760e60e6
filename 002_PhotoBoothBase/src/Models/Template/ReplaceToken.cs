/*
 * Defines a named placeholder for template text. It carries a display name, a description, a
 * sample value and an optional function that computes its value from a context object.
 */
using PhotoBooth.Base.DB;
using PhotoBooth.Base.Models.Template.V2;
using System;

namespace PhotoBooth.Base.Models.Template
{
    public class ReplaceToken
    {
        public string Token { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string SampleValue { get; set; }
        public Func<object, object> GetValue { get; set; } //optional pass object with values needed (such as Photo)

        public ReplaceToken() { }

        /// <summary>
        /// The short form reuses the token string as both the name and the description.
        /// </summary>
        public ReplaceToken(string token, Func<object, object> getValue, string sampleValue = ""): this(token, token, token, getValue, sampleValue)
        {
            
        }

        public ReplaceToken(string token, string name, string description, Func<object, object> getValue, string sampleValue)
        {
            Token = token;
            Name = name;
            Description = description;
            GetValue = getValue;
            SampleValue = sampleValue;
        }

        public string GetToken()
        {
            // Wraps the token in double braces, so "NOW_DATE" becomes "{{NOW_DATE}}".
            return "{{" + Token + "}}";
        }
    }
}
