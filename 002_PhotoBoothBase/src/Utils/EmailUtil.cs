/*
 * Sends HTML email from a User through EmailMessage, and loads the Email config section into
 * EmailConfig. Every SendEmail overload reduces its recipients to a List<EmailRecipient> and ends
 * in the same final overload. That overload derives a plain-text body, optionally inlines CSS, and
 * reports success as a bool. Init may run only once per process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;

using PhotoBooth.Base.Exceptions;
using PhotoBooth.Base.Models.Base;
using AngleSharp;
using PreMailer.Net;

namespace PhotoBooth.Base.Utils;

using Struct = IDictionary<string, object>;

public static class EmailUtil {
    private static bool _isInitialized = false;

    public static bool SendEmail(Models.Base.User sender, string recipient, string subject, string body, bool moveCSSInline = true) {
        return SendEmail(sender, new List<string>() { recipient }, subject, body, moveCSSInline);
    }

    /// <summary>
    /// A null recipients list makes ForEach throw before any send.
    /// </summary>
    public static bool SendEmail(Models.Base.User sender, List<string> recipients, string subject, string body, bool moveCSSInline = true) {
        var recips = new List<EmailRecipient>();
        recipients.ForEach(r => recips.Add(new EmailRecipient(r)));

        return SendEmail(sender, recips, subject, body, moveCSSInline);
    }

    public static bool SendEmail(Models.Base.User sender, EmailRecipient recipient, string subject, string body, bool moveCSSInline = true) {
        return SendEmail(sender, new List<EmailRecipient> { recipient }, subject, body, moveCSSInline);
    }

    public static bool SendEmail(Models.Base.User sender, Models.Base.User recipient, string subject, string body, bool moveCSSInline = true) {
        return SendEmail(sender, new List<User>() { recipient }, subject, body, moveCSSInline);
    }

    public static bool SendEmail(Models.Base.User sender, List<User> recipients, string subject, string body, bool moveCSSInline = true) {
        return SendEmail(sender, recipients.Select(r => new EmailRecipient(r.Email, r.DisplayName)).ToList(), subject, body, moveCSSInline);
    }

    /// <summary>
    /// The text body is the HTML with tags stripped. It differs from the original only when the
    /// body has markup, so plain-text bodies skip CSS inlining.
    /// </summary>
    public static bool SendEmail(User sender, List<EmailRecipient> recipients, string emailSubject, string emailBody, bool moveCSSInline = true) {
        var textBody = emailBody.StripHTML();
        if (moveCSSInline && (emailBody != textBody)) {
            // Both checks are needed, since "<style " catches tags with attributes and "<style>"
            // catches bare tags.
            if (emailBody.Contains("<style ") || emailBody.Contains("<style>")) {
                emailBody = MoveCSSInline(emailBody);
            }
        }

        var emailMessage = new EmailMessage(emailSubject, textBody, emailBody, sender.Email, sender.DisplayName);
        emailMessage.AddRecipients(recipients);
        var result = emailMessage.Send();

        // Both Success and Sent count as delivered. Send itself only ever returns Sent or Error.
        return (result.Status == EmailStatus.Success) || (result.Status == EmailStatus.Sent);
    }

    public static void Init() {
        if (!_isInitialized) {
            // The flag is set before the config reads, so if a read throws, any later call still
            // hits the "already initialized" exception.
            _isInitialized = true;

            var fromName = ConfigUtil.GetStringConfigValue("FromName", true, "Email");
            var fromEmail = ConfigUtil.GetStringConfigValue("FromEmail", true, "Email");
            var appID = ConfigUtil.GetStringConfigValue("AppId", true, "Email");
            var apiKey = ConfigUtil.GetStringConfigValue("ApiKey", true, "Email");

            EmailConfig.Init(ConfigUtil.GetStringConfigValue("Endpoint", true, "Email"), fromName, fromEmail, appID, apiKey);
        } else {
            throw new ConfigurationException("This config has already been initialized");
        }
    }

    /// <summary>
    /// PreMailer copies rules from style blocks onto the matching elements' style attributes, and
    /// the resulting HTML string is returned.
    /// </summary>
    public static string MoveCSSInline(string bodyText) {
        return PreMailer.Net.PreMailer.MoveCssInline(bodyText).Html;
    }
}
