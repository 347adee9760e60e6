/*
 * Declares a marker attribute that carries no data; only its presence counts.
 */
using System;

namespace PhotoBooth.Base
{

    public class FieldRequiredAttribute : Attribute
    {
        public FieldRequiredAttribute()
        {
        }
    }

}
