/*
 * Holds whether access is granted and which user it was checked for.
 */
using PhotoBooth.Base.Models.Base;

namespace PhotoBooth.Base.Models
{
    public class ElementAuth
    {
        public bool IsAuthorized { get; set; }
        public User AuthorizedFor { get; set; }
    }
}
