using PhotoBooth.Base.Models.Base;

namespace PhotoBooth.Base.Utils
{
    /// <summary>
    /// Fixed application settings.
    /// </summary>
    public static class AppConfig
    {
        /// <summary>
        /// How long a session lasts, in milliseconds: a day for a user, 30 days for a location, so a
        /// location session is not already "expiring soon" (within 7 days) when it starts.
        /// </summary>
        public static long GetAPISessionLength(SessionType type)
        {
            return type == SessionType.Location ? 30L * PropsUtil.Day : PropsUtil.Day;
        }
    }
}
