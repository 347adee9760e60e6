/*
 * Kinds of log event, written to JSON by name through StringEnumConverter. Values run without gaps
 * from Other 0 to QueryResult 36. The explicit 17 and 25 equal what implicit counting already
 * gives, so adding a member before either would make two members share a value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PhotoBooth.Base {
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EventType
    {
        Other = 0,
        Login,
        FailedLogin,
        Logout,
        AppStartup,
        AppShutdown,
        Warning,
        Error,
        CriticalError,
        RequestStarted,
        RequestCompleted,
        ConfigSettingUpdated,
        SecurityEvent,
        IPFlagged,
        SystemCleanup,
        DatabaseError,
        Timer,

        UserCreated = 17,
        UserUpdated,
        UserRemoved,
        PasswordResetStart,
        PasswordResetComplete,
        InternalNotes,
        UserLocked,
        UserUnlocked,

        MessageSent = 25,
        MessageReceived,
        MessageViewed,
        PaymentSuccess,
        PaymentFailed,
        PaymentEvent,
        Saving,
        Saved,
        Deleting,
        Deleted,
        IncomingQuery,
        QueryResult,
    }

}
