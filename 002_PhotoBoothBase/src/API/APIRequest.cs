/*
 * Wraps one HTTP API call from open to close. The constructor copies the request into
 * RequestDetails, looks up the session from the request token, sets the authentication flags and
 * logs a start entry. Dispose or the finalizer logs one completion entry with the elapsed time. In
 * between, handlers read payloads and values, authorize accounts or locations, and build
 * APIResponse objects. Exceptions recorded through LogException or GetErrorResponse collect in
 * Exceptions and are copied into every later response. All log entries from one call share a
 * single ContextGUID.
 */
using Newtonsoft.Json;
using PhotoBooth.Base.Exceptions;
using PhotoBooth.Base.Models;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Utils;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;

namespace PhotoBooth.Base.API
{
    public class APIRequest: IDisposable
    {
        #region Properties 
        /// <summary>
        /// OpenRequest overwrites this with its own UtcNow reading.
        /// </summary>
        public DateTime DateOpened { get; private set; } = DateTime.UtcNow;
        public DateTime DateClosed { get; private set; }
        /// <summary>
        /// Zero while the request is open; after CloseRequest it is DateClosed minus DateOpened,
        /// e.g. opened at 10:00:00.000 and closed at 10:00:00.250 gives 250.
        /// </summary>
        public double RequestLengthMS => GetRequestLength();
        public string IPAddress { get; private set; }
        public string MethodName { get; private set; }
        public string ClassName { get; private set; }
        /// <summary>
        /// A new value per request, set in OpenRequest and passed to every log call so all entries
        /// for one call can be grouped.
        /// </summary>
        public Guid ContextGUID { get; set; }
        public Guid ReferenceGUID { get; set; }
        /// <summary>
        /// Every exception passed through LogException lands here, including session failures
        /// recorded by OpenRequest, and GetSimpleResponse copies the list into each response.
        /// </summary>
        public List<APIException> Exceptions { get; private set; } = new List<APIException>();
        public RequestDetails Request { get; set; }
        public APISession Session { get; private set; }
        /// <summary>
        /// Both flags start true and drop to false only when a session is required and is missing
        /// or invalid; IsAuthorized also drops on an AccessException in GetErrorResponse.
        /// </summary>
        public bool IsAuthenticated { get; private set; } = true;
        public bool IsAuthorized { get; private set; } = true;
        /// <summary>
        /// Same as the noe-auth header value, or null when that header is absent or empty.
        /// </summary>
        public string Token => Request?.Token;
        public bool IsPost => Request?.IsPost ?? false;
        /// <summary>
        /// Null when there is no session or the session references no user.
        /// </summary>
        public User SessionUser
        {
            get
            {
                if (Session?.RefUser != null)
                {
                    return Session.RefUser;
                }
                return null;
            }
        }
        public Location SessionLocation
        {
            get
            {
                if (Session?.RefLocation != null)
                {
                    return Session.RefLocation;
                }
                return null;
            }
        }
        #endregion

        #region Constructors and Destructors 
        /// <summary>
        /// Set on the first CloseRequest so the completion entry is logged once, even if Dispose is
        /// called again or the finalizer runs later.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Default item attached to log entries by the overloads that take none; set through
        /// SetKeyBaseItem.
        /// </summary>
        private BaseItem _reference;

        /// <summary>
        /// The compiler fills callingMethod with the caller's member name and callingClass with the
        /// caller's source file path, which OpenRequest trims to a class name. Construction throws
        /// if the session lookup fails with anything other than an expired or missing session.
        /// </summary>
        public APIRequest(HttpRequest request, bool requiresActiveSession = true, [CallerMemberName] string callingMethod = null, [CallerFilePath] string callingClass = null)
        {
            OpenRequest(request, callingMethod, callingClass, requiresActiveSession);
        }

        //Use C# destructor syntax for finalization code.
        ~APIRequest()
        {
            //Don't just call a virtual method here, since the object will probably
            //be finalized concurrently on a different thread and the virtual method
            //will fail. This isn't true in thise case, but the behavior in .NET is
            //undefined and this design pattern is safer.
            CloseRequest();
        }

        //Implement IDisposable.
        public void Dispose()
        {
            CloseRequest();
        }
        #endregion

        #region Public Methods 

        public string Log(string summary, string details, EventType type)
        {
            return this.Log(summary, details, type, _reference);
        }

        /// <summary>
        /// Without a session, a temporary APISession with an empty GUID and the request's IP is
        /// passed, so anonymous entries still record where the call came from.
        /// </summary>
        public string Log(string summary, string details, EventType type, BaseItem refBaseItem)
        {
            if (Session != null)
            {
                return LogUtil.Log(summary, details, Session, refBaseItem, type, ContextGUID);
            }
            else
            {
                return LogUtil.Log(summary, details, new APISession() { GUID = Guid.Empty, IPAddress = Request.IPAddress },
                                            refBaseItem, type, ContextGUID);
            }
        }

        public string LogException(Exception ex)
        {
            return this.LogException(ex, EventType.Error, _reference);
        }

        public string LogException(Exception ex, EventType type)
        {
            return this.LogException(ex, type, _reference);
        }

        public string LogException(Exception ex, EventType type, BaseItem refBaseItem)
        {
            // Recorded before logging so the exception also appears in every response built
            // afterwards.
            this.Exceptions.Add(new APIException(ex, Request?.RelativeURL));
            return LogUtil.LogException(ex, Session, refBaseItem, type, ContextGUID);
        }

        /// <summary>
        /// Stores the item as the default reference for later log entries and exposes its GUID
        /// through ReferenceGUID.
        /// </summary>
        public void SetKeyBaseItem(BaseItem BaseItem)
        {
            this.ReferenceGUID = BaseItem.GUID;
            _reference = BaseItem;
        }

        public T GetPayloadObject<T>()
        {
            // Deserializes the whole body as T, unlike GetRequestValue, which reads single
            // top-level fields.
            return JsonConvert.DeserializeObject<T>(Request.Body);
        }

        public string GetPayloadString()
        {
            string payload = Request?.Body;
            // Returns the raw body with one enclosing pair of quotes removed, e.g. a body of "abc"
            // gives abc; escape sequences inside are left as written.
            return TrimQuotes(payload);
        }

        public T GetRequestValue<T>(string key)
        {
            // Strings go through GetRequestString because JSON body fields are stored as
            // serialized JSON, so a body {"name":"x"} holds "x" with its quotes until they are
            // trimmed.
            if (typeof(T) == typeof(string))
            {
                return (T)Convert.ChangeType(GetRequestString(key), typeof(T));
            }
            // A missing key gives default(T); a null or empty key throws BadDataException from
            // RequestDetails.GetValue.
            T val = Request.GetValue<T>(key);
            if (val != null)
            {
                return val;
            }
            return default(T);
        }

        public object GetRequestValue(string key)
        {
            return this.GetRequestValue<object>(key);
        }

        public string GetRequestString(string key)
        {
            string value = Request.GetValue<string>(key);
            return TrimQuotes(value);
        }  
        #endregion

        #region Response Helpers 

        public APIResponse GetResponse<T>(QueryResultSet<T> results, bool wasSuccessful, string responseMessage = null, List<Exception> addtlExceptions = null) where T : BaseItem
        {
            // Results are passed through the authorization filter for the session user, or for
            // null when there is no session, before they become the response data.
            return this.GetSimpleResponse(results.ToSecureResponse(this.Session?.RefUser), wasSuccessful, responseMessage, addtlExceptions);
        }

        public APIResponse GetResponse<T>(List<T> results, bool wasSuccessful, string responseMessage = null, List<Exception> addtlExceptions = null) where T : BaseItem
        {
            // Select is deferred, so GetAuthorizedItem runs for each item only when Data is
            // enumerated, for example when the response is serialized.
            return this.GetSimpleResponse(results.Select(result => result.GetAuthorizedItem(Session?.RefUser)), wasSuccessful, responseMessage, addtlExceptions);
        }

        public APIResponse GetResponse(BaseItem result, bool wasSuccessful, string responseMessage = null, List<Exception> addtlExceptions = null)
        {
            return this.GetSimpleResponse(result.GetAuthorizedItem(Session?.RefUser), wasSuccessful, responseMessage, addtlExceptions);
        }

        public APIResponse GetSimpleResponse(object result, bool wasSuccessful, string responseMessage = null, List<Exception> addtlExceptions = null)
        {
            // ToList copies the recorded exceptions, so the additional ones are kept out of this
            // request's own list.
            List<APIException> allExceptions = this.Exceptions.ToList();
            if (addtlExceptions != null && addtlExceptions.Any())
            {
                allExceptions.AddRange(addtlExceptions.Select(e => new APIException(e, Request.RelativeURL)));
            }

            // Message precedence runs: the explicit message, then Success on success, then the
            // first exception's message, then Error. For example, a failure with no message and
            // one logged exception reports that exception's text.
            string message = !string.IsNullOrEmpty(responseMessage) ? responseMessage: wasSuccessful ? "Success" : allExceptions.Any() ? allExceptions.First().Message : "Error";
            // With a valid session the incoming token is echoed; without one, the response carries
            // no token.
            string token = (this.Session?.IsValid ?? false) ? Request.IncomingToken : null;
            if (wasSuccessful)
            {
                // Only successful calls refresh the session and return its new token; failures
                // hand back the incoming token unchanged.
                if (this.Session?.IsValid ?? false)
                {
                    this.Session.Refresh();
                    token = this.Session.Token;
                }
            }
            return new APIResponse()
            {
                Data = result,
                Exceptions = allExceptions,
                IsValid = wasSuccessful,
                Token = token,
                Message = message,
                IsAuthorized = IsAuthorized
            };
        }
            
        public APIResponse GetErrorResponse()
        {
            // Default text for the no-session case; it is replaced by the first recorded
            // exception, such as the session failure OpenRequest logged.
            PlannedException error = new PlannedException("Your session is not valid. Please login.");
            if (this.Exceptions.Any())
            {
                error = new PlannedException(this.Exceptions.First().Message);
            }
            return GetErrorResponse(error);
        }
            
        public APIResponse GetErrorResponse(string message)
        {
            return GetErrorResponse(new PlannedException(message));
        }
            
        public APIResponse GetErrorResponse(Exception ex)
        {
            // Calls made through reflection arrive wrapped in TargetInvocationException, so one
            // wrapper, at the top or directly beneath it, is removed to reach the real error.
            if (ex is TargetInvocationException)
            {
                ex = ex.InnerException;
            } 
            else if (ex.InnerException is TargetInvocationException)
            {
                ex = ex.InnerException.InnerException;
            }
            string responseMessage = ex.Message;

            // Database errors reach the client only as a generic message. The generic exception
            // goes into Exceptions, while the real SqlException is logged as DatabaseError without
            // being added to the list.
            if (ex is SqlException || 
                ex.InnerException is SqlException)
            {
                UnplannedException converted = new UnplannedException("An unexpected database exception occurred");
                this.LogException(converted);
                LogUtil.LogException(ex, this.Session, EventType.DatabaseError, this.ContextGUID);
                responseMessage = converted.Message;
            }
            else if (ex is AccessException || 
                ex.InnerException is AccessException)
            {
                // Access failures are not logged; the response keeps the original message and
                // reports IsAuthorized as false.
                IsAuthorized = false;
            }
            else if (ex is PlannedException planned)
            {
                this.LogException(planned);
            }
            else
            {
                // Other exceptions are wrapped as unplanned for logging, but the response still
                // shows the original message.
                this.LogException(new UnplannedException(ex.Message, ex));
            }

            return this.GetSimpleResponse(null, false, responseMessage);
        } 
        #endregion

        #region Authentication 
        /// <summary>
        /// Later responses refresh and return the new session's token. IsAuthenticated and
        /// IsAuthorized keep the values OpenRequest set.
        /// </summary>
        public void ReplaceSession(APISession session)
        {
            this.Session = session;
        }

        public bool AuthorizeLocation(Guid guid, bool throwIfInvalid = true)
        {
            // A location the session user may see is one of an account the user may see.
            try
            {
                // Loading the location or checking its account may throw; either failure is
                // rethrown or turned into false by the catch below.
                return AuthorizeAccount(new Location(guid).AccountID, throwIfInvalid);
            }
            catch
            {
                if (throwIfInvalid)
                {
                    throw;
                }
                return false;
            }
        }

        public bool AuthorizeAccount(Guid guid, bool throwIfInvalid = true)
        {
            try
            {
                // Authorization means the AccountUser constructor succeeds for this account and
                // the session user, or for Guid.Empty when there is no user; any exception of any
                // kind counts as a denial.
                new AccountUser(guid, SessionUser?.GUID ?? Guid.Empty);
                return true;
            }
            catch
            {
                if (throwIfInvalid)
                {
                    throw;
                }
                return false;
            }
        }
        #endregion

        #region Internal Methods 
        private void OpenRequest(HttpRequest request, string method, string cls, bool activeSessionRequired)
        {
            // Timestamps are UTC; DateClosed stays at MinValue until CloseRequest, and
            // GetRequestLength reads that as still open.
            this.DateOpened = DateTime.UtcNow;
            IPAddress = APIUtil.GetIPAddress(request);

            this.MethodName = method;
            this.DateClosed = DateTime.MinValue;

            // Built before the session lookup because the token comes from the headers read here.
            this.Request = new RequestDetails(request);
            this.ContextGUID = Guid.NewGuid();
            this.ClassName = "[Unknown]";

            try
            {
                this.Session = APISession.GetByToken(this.Request.Token, activeSessionRequired);
            }
            catch(Exception ex)
            {
                // Only expired or missing sessions are absorbed, and they are logged, and so
                // recorded in Exceptions, only when an active session is required.
                if (ex is SessionExpiredException || ex is SessionNotFoundException)
                {
                    Session = null;
                    if (activeSessionRequired && this.Session == null)
                    {
                        this.LogException(ex);
                    }
                }
                else { throw; }
            }
            if (activeSessionRequired && (this.Session == null || !this.Session.IsValid))
            {
                IsAuthorized = IsAuthenticated = false;
            }
            if(!string.IsNullOrEmpty(cls))
            {
                // Keeps the file name after the last backslash and strips .cs, e.g.
                // C:\src\Api\PhotosController.cs becomes PhotosController.
                if (cls.Contains("\\"))
                {
                    cls = cls.Substring(cls.LastIndexOf("\\") + 1);
                }
                this.ClassName = cls.Replace(".cs", string.Empty);
            }

            // Logged after the session lookup so the start entry carries the session details.
            string summary = $"{GetDisplayName()} has begun processing at {this.DateOpened.ToString("yyyy-MM-dd hh:mm:ss")}";
            string details = GetSessionDetails();
            this.Log(summary, details, EventType.RequestStarted);
            AbuseUtil.IsPotentiallyMalicious(this.IPAddress);
        }

        private void CloseRequest()
        {
            if (!this._disposed)
            {
                this._disposed = true;

                this.DateClosed = DateTime.UtcNow;
                // n2 gives two decimals with group separators, e.g. 1234.5 prints as 1,234.50
                // under en-US formatting.
                string summary = $"{GetDisplayName()} has completed after {this.RequestLengthMS:n2}ms";
                string details = GetSessionDetails();
                this.Log(summary, details, EventType.RequestCompleted);

                //Finalization is now unnecessary
                GC.SuppressFinalize(this);
            }
        }

        private double GetRequestLength()
        {
            // Zero until CloseRequest has set DateClosed.
            if (DateClosed == DateTime.MinValue && !_disposed)
            {
                return 0;
            }
            return DateClosed.Subtract(DateOpened).TotalMilliseconds;
        }

        private string GetDisplayName()
        {
            return $"[{this.ClassName}.{this.MethodName}]: ";
        }

        private string GetSessionDetails()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("URL: {0}\r\n", this.Request.FullURL);
            if (this.Session != null)
            {
                // Placeholders are positional: {4} is the session's ObjectType shown beside the
                // session GUID, {3} the formatted expiry and {2} the session's IP.
                sb.AppendFormat("User: <{0}>\r\nSession: <{1}, {4}>\r\nSession Expires: {3}\r\nIP: {2}\r\n",
                    this.Session.ObjectGUID, this.Session.GUID, this.Session.IPAddress, this.Session.DateExpires.ToString("M/d/yy hh:mm:sstt"), this.Session.ObjectType.ToString());
            }
            else
            {
                sb.AppendLine("IP: " + Request.IPAddress);
            }
            sb.AppendLine("Request Time: " + this.DateOpened.ToString("yyyy-MM-dd hh:mm:ss"));
            // The token value itself is never written, only a marker that one was present.
            if (this.Token != null)
            {
                sb.AppendLine("Token: [redacted]");
            }

            return sb.ToString();
        }

        private string TrimQuotes(string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                // Only a matching pair at both ends is removed, so "x' is left alone, and a lone
                // quote character stays because its length is one.
                if ((s.StartsWith("\"") && s.EndsWith("\"")) ||
                    (s.StartsWith("'") && s.EndsWith("'")))
                {
                    if (s.Length > 2)
                    {
                        s = s.Substring(1);
                        s = s.Substring(0, s.Length - 1);
                    }
                    else if (s.Length == 2) // just the quotes
                    {
                        s = string.Empty;
                    }
                }
            }
            return s;
        }
        #endregion
    }
}
