/*
 * Declares an attribute carrying a field length. Length is 256 unless the constructor sets it, and
 * MaxLength is the constant -1.
 */
using System;

namespace PhotoBooth.Base
{
    public class FieldSizeAttribute : Attribute
    {

        public const int MaxLength = -1;

        public int Length { get; set; } = 256;

        public FieldSizeAttribute()
        {
        }

        public FieldSizeAttribute(int length)
        {
            this.Length = length;
        }
    }

}
