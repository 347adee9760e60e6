/*
 * Defines the application's exception types, almost all derived from PlannedException, so one
 * catch of PlannedException covers them and each carries a ready-made message. AddLoggingException
 * derives straight from Exception and falls outside that family. APIException is not an exception
 * at all: it copies an exception chain into plain properties, one APIException per level of inner
 * exception.
 */
using System;

namespace PhotoBooth.Base.Exceptions
{
    public class AccessException : PlannedException
    {
        public AccessException() : base("You are not authorized to access this content") { }
        public AccessException(string message) : base(message) { }
    }

    public class AccountLockedException : PlannedException
    {
        public AccountLockedException() : base("There have been too many failed login attempts on your account. It is now locked. Please contact a LANBEREX representative to have your account unlocked.") { }
    }

    /// <summary>
    /// Derives from Exception rather than PlannedException, so handlers that catch only
    /// PlannedException let it through.
    /// </summary>
    public class AddLoggingException : Exception
    {
        public AddLoggingException() : base("Add some logging here") { }
    }

    /// <summary>
    /// A plain data holder, not an Exception, so it can be built from a caught exception and
    /// returned or stored without being thrown.
    /// </summary>
    public class APIException
    {
        public string Message { get; set; }
        /// <summary>
        /// Kept protected, so outside code can read the message, source and inner chain but not the
        /// stack trace.
        /// </summary>
        protected string StackTrace { get; set; }
        public APIException InnerException { get; set; }
        public string Source { get; set; }

        public APIException()
        {
            Message = "Unknown exception";
            Source = "Unknown";
        }

        public APIException(Exception ex, string source = null)
        {
            // Prefixes the runtime type name, e.g. an InvalidOperationException with message "x"
            // becomes "InvalidOperationException: x".
            Message = ex.GetType().Name + ": " + ex.Message;
            StackTrace = ex.StackTrace;
            // An explicit source wins; otherwise the throwing method's name is used, and the
            // null-conditional leaves Source null when TargetSite is unavailable.
            Source = source ?? ex.TargetSite?.Name;

            if (ex.InnerException != null)
            {
                // Recurses down the whole inner chain; inner levels never receive the caller's
                // source, so they always fall back to their own TargetSite name.
                InnerException = new APIException(ex.InnerException);
            }
        }
    }

    public class BadDataException : PlannedException
    {
        public BadDataException() : base("The data you supplied is invalid") { }
        public BadDataException(string message) : base(message) { }
    }

    public class ConfigurationException : PlannedException
    {
        public ConfigurationException() : base("There was an error during configuration") { }
        public ConfigurationException(string message) : base(message) { }
    }

    public class ConfirmationNeededException : PlannedException
    {
        public ConfirmationNeededException(string message) : base(message) { }
    }

    public class NotFoundException : PlannedException
    {
        public NotFoundException() : base("The item was not found") { }
        public NotFoundException(string message) : base(message) { }
    }

    public class NotInitializedException : PlannedException
    {
        public NotInitializedException() : base("This item has not been initialized") { }
        public NotInitializedException(string message) : base(message) { }
    }

    public class PasswordResetException : PlannedException
    {
        public PasswordResetException() : base("You must reset your password to continue") { }
        public PasswordResetException(string message) : base(message) { }
    }

    /// <summary>
    /// Adds nothing to Exception beyond forcing a message; its role is to be the common base type
    /// that callers catch.
    /// </summary>
    public class PlannedException : Exception
    {
        public PlannedException(string message) : base(message) { }
        public PlannedException(string message, Exception mainException) : base(message, mainException) { }
    }

    public class SessionExpiredException : PlannedException
    {
        public SessionExpiredException() : base("Your user session has expired") { }
    }

    public class TooManyRequestsException : PlannedException
    {
        public TooManyRequestsException() : base("There have been too many requests made. Please slow down.") { }
    }

    /// <summary>
    /// Derives from PlannedException, so a catch of PlannedException also catches these.
    /// </summary>
    public class UnplannedException : PlannedException
    {
        public UnplannedException(string message) : base(message) { }
        public UnplannedException(string message, Exception mainException) : base(message, mainException) { }
    }

    public class UploadException : PlannedException
    {
        public UploadException(string message) : base(message) { }
        public UploadException(string message, Exception mainException) : base(message, mainException) { }
    }

    public class SessionNotFoundException : PlannedException
    {
        public SessionNotFoundException() : base("Session not found") { }
        public SessionNotFoundException(string message) : base(message) { }
        /// <summary>
        /// GetByToken in APISession uses this overload to wrap a BadDataException that reports how
        /// many sessions were found.
        /// </summary>
        public SessionNotFoundException(string message, Exception ex) : base(message, ex) {}
    }
}
