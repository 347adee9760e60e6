/*
 * Records application events as saved EventLog entries and returns a readable text block
 * describing each one. Every Log and LogException overload funnels into the Log overload that
 * takes a session and a BaseItem, and the exception overloads first turn an exception into a
 * summary and details. Critical errors are also queued in static fields shared by all callers. The
 * first one registers SendEmailToAdmins with ExecutionDelayUtil and later ones only join the
 * queue. SendEmailToAdmins empties the queue and clears the registration, so the next critical
 * error starts a new cycle.
 */
using PhotoBooth.Base.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace PhotoBooth.Base.Utils
{
    public static class LogUtil
    {
        /// <summary>
        /// Registration returned by ExecutionDelayUtil; null means no delayed SendEmailToAdmins
        /// call is pending, so the next critical error registers one.
        /// </summary>
        private static ExecutionDelay _emailSender = null;
        /// <summary>
        /// Critical errors waiting for the pending SendEmailToAdmins call; it clears them after
        /// formatting them.
        /// </summary>
        private static List<EventLog> _emailExceptions = new List<EventLog>();


        /// <summary>
        /// Registers the delayed call only when none is pending, then queues the log, so several
        /// critical errors raised before that call runs are collected for a single
        /// SendEmailToAdmins run.
        /// </summary>
        private static void NotifyAdmin(EventLog log)
        {
            if (LogUtil._emailSender == null)
            {
                // 30000 is the delay value handed to ExecutionDelayUtil, and the callback is
                // SendEmailToAdmins itself.
                LogUtil._emailSender = ExecutionDelayUtil.AddDelay(new Func<bool>(LogUtil.SendEmailToAdmins), 30000);
            }
            LogUtil._emailExceptions.Add(log);
        }

        private static bool SendEmailToAdmins()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // With an empty queue nothing is built and _emailSender keeps its current value.
            if (LogUtil._emailExceptions.Any<EventLog>())
            {
                stringBuilder.AppendLine("<h2>The following error(s) occurred in the LANBEREX Business Lending application:");
                // Each queued entry becomes an h3 summary, a paragraph with its creation time as a
                // short time string, and a paragraph with its details.
                foreach (EventLog emailException in LogUtil._emailExceptions)
                {
                    stringBuilder.AppendLine("<h3>" + emailException.Summary + "</h3>");
                    stringBuilder.AppendLine("<p>Occurred at:" + emailException.DateCreated.ToShortTimeString() + "</p>");
                    stringBuilder.AppendLine("<p>" + emailException.Details + "</p>");
                    stringBuilder.AppendLine("<br/>");
                }
                // Clearing both fields together lets the next NotifyAdmin call register a fresh
                // delayed run.
                LogUtil._emailExceptions.Clear();
                LogUtil._emailSender = null;
            }
            return false;
        }

        public static string Log(
          string summary,
          string details,
          EventType type,
          Guid? contextGUID = null)
        {
            // Without a session the user part of the text reads [N/A] and no user GUID is saved.
            return LogUtil.Log(summary, details, null, type, contextGUID);
        }

        public static string Log(
          string summary,
          string details,
          Guid userGUID,
          string ipAddress,
          EventType type,
          Guid? contextGUID = null)
        {
            // Builds a user session from the GUID and IP, so both appear in the text and on the
            // saved entry.
            return LogUtil.Log(summary, details, new Models.Base.APISession()
            {
                ObjectGUID = userGUID,
                IPAddress = ipAddress,
                ObjectType = Models.Base.SessionType.User
            }, type, contextGUID);
        }

        public static string Log(
          string summary,
          string details,
          Models.Base.APISession session,
          EventType type,
          Guid? contextGUID = null)
        {
            return LogUtil.Log(summary, details, session, null, type, contextGUID);
        }

        public static string Log<T>(
          string summary,
          string details,
          Models.Base.APISession session,
          Guid refBaseItemGUID,
          EventType type,
          Guid? contextGUID = null)
          where T : BaseItem
        {
            // T is created only to carry refBaseItemGUID and its Type into the text.
            // Activator.CreateInstance needs a public parameterless constructor on T and throws
            // otherwise.
            T instance = Activator.CreateInstance<T>();
            instance.GUID = refBaseItemGUID;
            return LogUtil.Log(summary, details, session, instance, type, contextGUID);
        }

        public static string Log(
          string summary,
          string details,
          Models.Base.APISession session,
          BaseItem refBaseItem,
          EventType type,
          Guid? contextGUID = null)
        {
            // Either missing value throws before anything is saved; empty strings are accepted.
            if (summary == null || details == null)
                throw new Exception("Summary and details are required");
            // Timer events stop here: nothing is saved and null is returned.
            if (type == EventType.Timer)
                return null;
            string separator = "\r\n----\r\n";
            string notApplicable = "[N/A]";
            string userText = session == null ? notApplicable : "<" + session.ObjectGUID.ToString() + "> from IP: " + (session.IPAddress ?? notApplicable);
            string contextText = contextGUID.HasValue ? contextGUID.ToString() : notApplicable;
            string baseItemText = refBaseItem != null ? "<" + refBaseItem.Type + "> with GUID: " + refBaseItem.GUID.ToString() : notApplicable;
            // The placeholders are reordered: {5} type, {6} context, {1} summary, {3} user, {4}
            // item, {2} details, and each section is followed by the ---- separator. For
            // CriticalError with no context, summary "Save failed" and no session or item, the
            // text reads "Event: CriticalError", "Context: [N/A]", "Summary: Save failed", "User:"
            // then [N/A], "BaseItem: [N/A]", then "Details:" and the details.
            string logText = string.Format("Event: {5}{0}Context: {6}{0}Summary: {1}{0}User:\r\n{3}{0}BaseItem: {4}\r\n{0}Details:\r\n{2}{0}", separator, summary, details, userText, baseItemText, type, contextText);
            Guid? userGUID = null;
            Models.Base.User user = null;
            // A session whose ObjectGUID is Guid.Empty still supplies its IP address, but it
            // passes no user GUID or RefUser to the save.
            if (session != null && session.ObjectGUID != Guid.Empty)
            {
                userGUID = session.ObjectGUID;
                user = session.RefUser;
            }
            EventLog eventLog = new EventLog()
            {
                IPAddress = session?.IPAddress,
                ContextGUID = contextGUID,
                Details = details,
                Summary = summary,
                EventType = type,
                ReferenceGUID = refBaseItem?.GUID,
                UserGUID = userGUID
            };
            // The formatted text is only returned; the saved entry stores summary, details and the
            // other fields separately.
            eventLog.Save(user);
            // Only CriticalError entries are queued for SendEmailToAdmins, and only after the save
            // has returned.
            if (type == EventType.CriticalError)
                LogUtil.NotifyAdmin(eventLog);
            return logText;
        }

        public static string LogException(string summary, EventType type, Guid? contextGUID = null)
        {
            // The summary becomes a new Exception's message, so the saved details are that
            // exception's ToString text.
            return LogUtil.LogException(new Exception(summary), null, type, contextGUID);
        }

        public static string LogException(
          Exception ex,
          EventType type,
          Guid? contextGUID = null)
        {
            return LogUtil.LogException(ex, null, type, contextGUID);
        }

        public static string LogException(
          Exception ex,
          Guid userGUID,
          string ipAddress,
          EventType type,
          Guid? contextGUID = null)
        {
            return LogUtil.LogException(ex, new Models.Base.APISession()
            {
                ObjectGUID = userGUID,
                IPAddress = ipAddress,
                ObjectType = Models.Base.SessionType.User
            }, type, contextGUID);
        }

        public static string LogException(
          Exception ex,
          Models.Base.APISession session,
          EventType type,
          Guid? contextGUID = null)
        {
            return LogUtil.LogException(ex, session, null, type, contextGUID);
        }

        public static string LogException<T>(
          Exception ex,
          Models.Base.APISession session,
          Guid refBaseItemGUID,
          EventType type,
          Guid? contextGUID = null)
          where T : BaseItem
        {
            T instance = Activator.CreateInstance<T>();
            instance.GUID = refBaseItemGUID;
            return LogUtil.LogException(ex, session, instance, type, contextGUID);
        }

        public static string LogException(
          Exception ex,
          Models.Base.APISession session,
          BaseItem refBaseItem,
          EventType type,
          Guid? contextGUID = null)
        {
            Exception exception = ex;
            // Exceptions thrown through reflection arrive wrapped in TargetInvocationException;
            // one level is unwrapped so the inner message is the one logged.
            if (exception is TargetInvocationException)
                exception = exception.InnerException;
            // The message becomes the summary, and ToString, which includes the exception type and
            // stack trace, becomes the details.
            return LogUtil.Log(exception.Message, exception.ToString(), session, refBaseItem, type, contextGUID);
        }
    }
}
