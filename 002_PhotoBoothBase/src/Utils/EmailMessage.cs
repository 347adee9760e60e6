/*
 * Builds one email and sends it through the SendGrid client. Recipients are collected without
 * repeats, then Send turns them into SendGrid addresses and maps the HTTP result to an
 * EmailStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SendGrid;
using SendGrid.Helpers.Mail;

using PhotoBooth.Base.Models.Base;

namespace PhotoBooth.Base.Utils;

using Struct = IDictionary<string, object>;

public class EmailMessage {
    public List<EmailRecipient> Recipients { get; set; } = new List<EmailRecipient>();
    public string Subject { get; set; }
    public string TextBody { get; set; }
    public string HTMLBody { get; set; }
    public string SenderName { get; set; }
    public string SenderEmail { get; set; }
    public EmailStatus Status { get; set; }

    public EmailMessage() { }

    public EmailMessage(string subject, string textBody, string htmlBody, string senderEmail, string senderDisplayName) {
        Subject = subject;
        TextBody = textBody;
        HTMLBody = htmlBody;
        SenderEmail = senderEmail;
        SenderName = senderDisplayName;
    }

    public void AddRecipient(EmailRecipient recipient) {
        if (!Recipients.Any(r => r.Email.Equals(recipient.Email, StringComparison.OrdinalIgnoreCase))) {
            Recipients.Add(recipient);
        }
    }

    public void AddRecipients(IEnumerable<EmailRecipient> recipients) {
        foreach (var recipient in recipients) {
            AddRecipient(recipient);
        }
    }

    public EmailResponse Send() {
        if (!Recipients.Any()) {
            throw new Exception("You must specify at least one recipient");
        }

        // The API key is read from the "SendGrid.APIKey" AppSettings value at each send, not from
        // EmailConfig.
        var apiKey = ConfigUtil.GetStringConfigValue("SendGrid.APIKey", true, "AppSettings");
        var sender = new EmailAddress(SenderEmail, SenderName);
        var recips = Recipients.Select(r => new EmailAddress(r.Email, r.DisplayName)).ToList();

        var client = new SendGridClient(apiKey);
        // A single recipient goes through CreateSingleEmail. Two or more share one message built
        // by CreateSingleEmailToMultipleRecipients.
        var msg = Recipients.Count > 1
            ? MailHelper.CreateSingleEmailToMultipleRecipients(sender, recips, Subject, TextBody, HTMLBody)
            : MailHelper.CreateSingleEmail(sender, recips.First(), Subject, TextBody, HTMLBody);

        // Blocks the calling thread until the send finishes. Any 2xx response counts as Sent, and
        // everything else as Error.
        var sent = client.SendEmailAsync(msg).Result;
        return new EmailResponse { Status = sent.IsSuccessStatusCode ? EmailStatus.Sent : EmailStatus.Error };
    }
}
