/*
 * Contract with a single method, LoadReferences, which takes no arguments and returns nothing.
 */
namespace PhotoBooth.Base
{
    public interface IHasReferenceFields
    {

        void LoadReferences();

    }
}
