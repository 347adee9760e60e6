/*
 * Wraps the EmailStatus that EmailMessage.Send reports.
 */
namespace PhotoBooth.Base.Utils;

public class EmailResponse {
    public EmailStatus Status { get; set; }
}
