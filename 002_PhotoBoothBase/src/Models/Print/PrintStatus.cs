/*
 * Print job states with fixed values 0 to 5; no converter attribute is applied.
 */
namespace PhotoBooth.Base.Models.Print
{
    public enum PrintStatus
    {
        Pending = 0,
        Retry = 1,
        InProgress = 2,
        Complete = 3,
        Error = 4,
        Cancelled = 5
    }
}
