/*
 * Captures one HttpRequest as a snapshot: URL parts, headers, query, form, cookies, the body as a
 * string, and the token from the noe-auth header. It then flattens headers, query string, form
 * fields and top-level JSON body fields into one lookup with lowercase keys that GetValue reads.
 * Later sources override earlier ones, so a body field beats a form field, which beats a query
 * value, which beats a header.
 */
using Newtonsoft.Json;
using PhotoBooth.Base.Exceptions;
using PhotoBooth.Base.Utils;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;

namespace PhotoBooth.Base.API
{
    public class RequestDetails
    {

        /// <summary>
        /// Keys are lowercased on insert and on lookup, so ID and id are the same entry.
        /// </summary>
        private Dictionary<string, string> _requestValues = new Dictionary<string, string>();

        public string Body { get; private set; }
        public string FullURL { get; private set; }
        public string RelativeURL { get; private set; }
        public string QueryString { get; private set; }
        public NameValueCollection Form { get; private set; }
        public NameValueCollection Query { get; private set; }
        public NameValueCollection Headers { get; private set; }
        public HttpCookieCollection Cookies { get; private set; }
        /// <summary>
        /// Read live from the wrapped request, not copied; null for an instance made with the
        /// parameterless constructor.
        /// </summary>
        public HttpFileCollection Files => Request?.Files;
        public string ContentType { get; private set; }
        public long? ContentLength { get; private set; }
        public string Token { get; private set; }
        public string IPAddress { get; private set; }
        public bool IsPost { get; private set; }

        public string IncomingToken { get; private set; }
        public HttpRequest Request { get; private set; }

        public RequestDetails() { }
        public RequestDetails(HttpRequest request)
        {
            this.Request = request;
            this.FullURL = request.RawUrl;
            this.RelativeURL = request.Path;
            this.QueryString = request.QueryString.ToString();
            this.Form = request.Form;
            this.Headers = request.Headers;
            this.Query = request.QueryString;
            this.Cookies = request.Cookies;
            this.ContentLength = request.ContentLength;
            this.ContentType = request.ContentType;
            IPAddress = APIUtil.GetIPAddress(request);
            IsPost = request.HttpMethod.Equals("POST", System.StringComparison.CurrentCultureIgnoreCase);

            // Disposing the reader also closes request.InputStream, so after construction Body is
            // the only copy of the payload.
            using (StreamReader sr = new StreamReader(request.InputStream))
            {
                this.Body = sr.ReadToEndAsync().Result;
            }
            // Token and IncomingToken stay null when the header is missing or empty.
            string tokenHeader = Headers["noe-auth"];
            if (!string.IsNullOrEmpty(tokenHeader))
            {
                IncomingToken = tokenHeader;
                this.Token = tokenHeader;
            }
            LoadRequestValues();
        }

        public T GetValue<T>(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                key = key.ToLower();
                if (_requestValues.ContainsKey(key))
                {
                    // Values are stored as strings and converted to T on each lookup.
                    return BaseUtil.GetObjectAsType<T>(_requestValues[key], false);
                }
                return default(T);
            }
            throw new BadDataException("The key must be supplied");
        }

        #region Internal
        private void AddKeysToRequest(NameValueCollection coll)
        {
            if (coll.Count > 0)
            {
                // Entries with a null key are skipped; repeated keys are joined, e.g. ?tag=a&tag=b
                // gives a,b.
                foreach (string key in coll.Keys.Cast<string>().Where(k => k != null))
                {
                    string[] strs = coll.GetValues(key);
                    string value = string.Join(",", strs ?? new string[0]);
                    AddItemToRequestValues(key, value);
                }
            }
        }

        private void LoadRequestValues()
        {
            AddKeysToRequest(Headers);
            AddKeysToRequest(Query);
            AddKeysToRequest(Form);

            if (!string.IsNullOrEmpty(Body))
            {
                try
                {
                    // Only a JSON object body adds entries. Each value is re-serialized, so the
                    // string x is stored as "x" with its quotes and a nested object as its JSON
                    // text. Arrays, bare values and non-JSON bodies throw, and the exception is
                    // ignored.
                    Dictionary<string, object> bodyKV = JsonConvert.DeserializeObject<Dictionary<string, object>>(Body);
                    foreach (KeyValuePair<string, object> kvp in bodyKV)
                    {
                        AddItemToRequestValues(kvp.Key, JsonConvert.SerializeObject(kvp.Value));
                    }
                }
                catch (System.Exception)
                {
                    // not JSON no worries
                }
            }
        }

        private void AddItemToRequestValues(string key, string val)
        {
            key = key.ToLower();
            if (!_requestValues.ContainsKey(key))
            {
                _requestValues.Add(key, val);
            }
            else
            {
                // Values from the shown sources are never null, so each later source replaces an
                // earlier value under the same key.
                if (val != null)
                {
                    _requestValues[key] = val;
                }
            }
        }
        #endregion
    }
}
