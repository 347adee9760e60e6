/*
 * Holds email settings in static properties, shared across the process and overwritten as a set by
 * each Init call.
 */
using SendGrid.Helpers.Mail;

namespace PhotoBooth.Base.Utils;

public class EmailConfig {
    public static string Endpoint { get; set; }
    public static string FromName { get; set; }
    public static string FromEmail { get; set; }
    public static string AppID { get; set; }
    public static string APIKey { get; set; }

    public static void Init(string endpoint, string fromName, string fromEmail, string appID, string apiKey) {
        Endpoint = endpoint;
        FromName = fromName;
        FromEmail = fromEmail;
        AppID = appID;
        APIKey = apiKey;
    }
}
