/*
 * Abstract base whose constructor throws, so constructing any subclass fails.
 */
using System;

namespace PhotoBooth.Base.Models
{
    public abstract class Later
    {
        public Later()
        {
            throw new Exception("This needs to be addressed later");
        }
    }
}
