/*
 * Blocking HTTP helpers built on HttpWebRequest and WebClient. The dictionary POST overload
 * form-encodes its body and passes it to the string overload. That overload sets the method,
 * referer, headers, content type and timeout, writes the body as UTF-8 and reads the reply as
 * text. GET works the same way without a body. Any status outside the accepted set raises an
 * exception carrying the status description, and replies are decoded with the server's charset
 * when it names one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace PhotoBooth.Base.Utils
{
    public static class WebUtil
    {
        public static string GetHttpPOSTResponse(string url, Dictionary<string, string> reqBody, Dictionary<string, string> headers = null, string referer = null, int timeoutMS = PropsUtil.Minute)
        {
            string serializedObject = null;
            if (reqBody != null)
                serializedObject = string.Join("&", reqBody.Select(i => HttpUtility.UrlEncode(i.Key) + "=" + HttpUtility.UrlEncode(i.Value)));

            return GetHttpPOSTResponse(url, serializedObject, true, headers, referer, timeoutMS);
        }

        public static string GetHttpPOSTResponse(string url, string serializedObject, bool sendAsFormData = true, Dictionary<string, string> headers = null, string referer = null, int timeoutMS = PropsUtil.Minute)
        {
            var http = (HttpWebRequest)WebRequest.Create(url);

            http.Method = "POST";

            // Set the referer
            if (!string.IsNullOrEmpty(referer))
                http.Referer = referer;

            // Apply headers
            if (headers != null && headers.Any())
            {
                foreach (var kvp in headers)
                    http.Headers.Add(kvp.Key, kvp.Value);
            }

            // Both must be set before the request stream is opened.
            http.ContentType = sendAsFormData ? "application/x-www-form-urlencoded" : "application/json";
            http.Timeout = timeoutMS;

            // The request stream is opened even with no body, so a null serializedObject posts
            // zero bytes.
            using (var streamWriter = http.GetRequestStream())
            {
                if (serializedObject != null)
                {
                    var buffer = Encoding.UTF8.GetBytes(serializedObject);

                    streamWriter.Write(buffer, 0, buffer.Length);
                    streamWriter.Close();
                }

                // GetResponse itself throws a WebException for error statuses, so the else branch
                // below only sees other success codes such as 204.
                using (var response = (HttpWebResponse)http.GetResponse())
                {
                    // Only 200 and 201 are accepted; any other status that reaches this check
                    // throws.
                    if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
                    {
                        using (var stream = response.GetResponseStream())
                        {
                            // Without a charset, StreamReader uses its default: UTF-8 with
                            // byte-order-mark detection.
                            return (string.IsNullOrWhiteSpace(response.CharacterSet)
                                 ? new System.IO.StreamReader(stream)
                                 : new System.IO.StreamReader(stream, Encoding.GetEncoding(response.CharacterSet)))
                            .ReadToEnd();
                        }
                    }
                    else
                        throw new Exception(response.StatusDescription);
                }
            }
        }

        public static string GetHttpGETResponse(string url, Dictionary<string, string> headers = null, string referer = null, int timeoutMS = PropsUtil.Minute)
        {
            var http = (HttpWebRequest)WebRequest.Create(url);

            // The timeout is in milliseconds; the default is one minute.
            http.Timeout = timeoutMS;

            // Set the referer
            if (!string.IsNullOrEmpty(referer))
                http.Referer = referer;

            // Apply headers
            if (headers != null && headers.Any())
            {
                foreach (var kvp in headers)
                    http.Headers.Add(kvp.Key, kvp.Value);
            }

            using (var response = (HttpWebResponse)http.GetResponse())
            {
                // GET accepts only 200.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (var stream = response.GetResponseStream())
                    {
                        return (string.IsNullOrWhiteSpace(response.CharacterSet)
                             ? new System.IO.StreamReader(stream)
                             : new System.IO.StreamReader(stream, Encoding.GetEncoding(response.CharacterSet)))
                        .ReadToEnd();
                    }
                }
                else
                    throw new Exception(response.StatusDescription);
            }
        }

        public static byte[] DownloadBytes(string url)
        {
            using (var client = new WebClient())
            {
                // Downloads the whole body into memory; HTTP errors surface as a WebException.
                return client.DownloadData(url);
            }
        }

        public static byte[] DownloadFileBytes(string url, out long fileSize, out Encoding encoding)
        {

            var http = (HttpWebRequest)WebRequest.Create(url);

            byte[] raw = new byte[] { };

            using (var response = (HttpWebResponse)http.GetResponse())
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (var stream = response.GetResponseStream())
                    {
                        using (var ms = new System.IO.MemoryStream())
                        {
                            // The whole body is buffered, so fileSize is its byte count.
                            stream.CopyTo(ms);
                            raw = ms.ToArray();

                            fileSize = raw.Length;

                            // This reader reads nothing; it only reports an encoding. That is the
                            // charset's encoding when the server names one, and UTF-8 otherwise.
                            var reader = string.IsNullOrWhiteSpace(response.CharacterSet)
                             ? new System.IO.StreamReader(stream)
                             : new System.IO.StreamReader(stream, Encoding.GetEncoding(response.CharacterSet));
                            encoding = reader.CurrentEncoding;


                            return raw;
                        }
                    }
                }
                else
                    throw new Exception(response.StatusDescription);
            }
        }
    }
}
