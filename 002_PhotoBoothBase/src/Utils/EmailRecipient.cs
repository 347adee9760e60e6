/*
 * One email address with an optional display name, chained constructors filling whichever of the
 * two are given.
 */
namespace PhotoBooth.Base.Utils;

public class EmailRecipient {
    public string Email { get; set; }
    public string DisplayName { get; set; }

    public EmailRecipient() { }

    public EmailRecipient(string email) : this() {
        Email = email;
    }

    public EmailRecipient(string email, string displayName) : this(email) {
        DisplayName = displayName;
    }
}
