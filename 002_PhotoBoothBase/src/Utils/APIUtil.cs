/*
 * Wraps the photo booth web API in static calls and adds two helpers for server-side responses.
 * Each API method builds an anonymous object of arguments and passes it to GetAPIResponse. That
 * method turns the object into a dictionary, adds the "noe-auth" header, prefixes
 * PropsUtil.API_URL and calls GetWebResponse, which sends JSON, or multipart form data when files
 * are attached, and returns the raw body for deserializing into an APIResponse. Most callers check
 * IsValid, convert the untyped Data through a JToken into the model type, and otherwise throw an
 * Exception carrying response.Message. GetIPAddress and GetSecureResponse serve the receiving side
 * of requests.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhotoBooth.Base.API;
using PhotoBooth.Base.Models;
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Print;
using PhotoBooth.Base.Models.Template;
using PhotoBooth.Base.Models.Template.V2;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;

namespace PhotoBooth.Base.Utils
{
    public static class APIUtil
    {
        public static Photo UploadPhoto(string authToken, Guid accountID, Guid locationID, byte[] fileBytes, DateTime dateCreated, string fileName, List<string> tags)
        {
            // Sends a single file through UploadPhotos and returns the first photo it yields, or
            // null when the list comes back empty.
            return UploadPhotos(authToken, accountID, locationID, new List<APIFile>() { new APIFile(fileName, dateCreated, fileBytes, tags) }).FirstOrDefault();
        }
        public static List<Photo> UploadPhotos(string authToken, Guid accountID, Guid locationID, List<APIFile> files)
        {
            var values = new
            {
                accountID = accountID,
                locationID = locationID,
            };
            // Uploads use PUT. Because files are present, accountID and locationID travel as form
            // fields beside the file parts, not as a JSON body.
            var response = GetAPIResponse(authToken, "photo/upload", values, files, "PUT");
            if (response.IsValid)
            {
				// Data arrives as an untyped object, so it is rebuilt as a JArray before being
				// mapped onto the Photo list.
				return JArray.FromObject(response.Data).ToObject<List<Photo>>();
            }
            throw new Exception(response.Message);
        }
        public static Photo ReplacePhoto(string authToken, Guid accountID, Guid locationID, byte[] fileBytes, DateTime dateCreated, string fileName, List<string> tags)
        {
            var file = new APIFile(fileName, dateCreated, fileBytes, tags);
            return ReplacePhoto(authToken, accountID, locationID, file);
        }

        public static Photo ReplacePhoto(string authToken, Guid accountID, Guid locationID, APIFile file)
        {
            var values = new
            {
                accountID = accountID,
                locationID = locationID,
                oldGuid = file.FileName.Substring(0, file.FileName.IndexOf(".")),
            };
            var response = GetAPIResponse(authToken, "photo/replace", values, new List<APIFile>() { file }, "PUT");
            if (response.IsValid)
            {
                return JToken.FromObject(response.Data).ToObject<Photo>();
            }
            throw new Exception(response.Message);
        }

        public static List<RenderedTemplate> CreateRenderedTemplates(string authToken, Guid accountID, Guid locationID, List<Models.Photo> photos, List<PhotoTemplate> templates)
        {
            // Passes only the GUIDs of the photos and templates to the overload below.
            return CreateRenderedTemplates(authToken, accountID, locationID, photos.Select(p => p.GUID), templates.Select(t => t.GUID));
        }

        public static List<RenderedTemplate> CreateRenderedTemplates(string authToken, Guid accountID, Guid locationID, IEnumerable<Guid> photos, IEnumerable<Guid> templates)
        {
            var values = new
            {
                photos = photos,
                templates = templates,
                accountID = accountID,
                locationID = locationID,
            };

            var response = GetAPIResponse(authToken, "template/create-rendering", values);
            // Unlike the other calls this checks only Data, not IsValid, and returns an empty list
            // rather than throwing when Data is null, unless the response is invalid.
            if (response.Data != null)
            {
                return JArray.FromObject(response.Data).ToObject<List<RenderedTemplate>>();
            }
            if (!response.IsValid) throw new Exception(response.Message);
            return new List<RenderedTemplate>();
        }

        public static List<RenderedTemplate> SaveRenderedTemplates(string authToken, Guid accountID, Guid locationID, List<APIFile> files, List<RenderedTemplate> renderedTemplates)
        {
            var values = new
            {
                accountID = accountID,
                locationID = locationID,
                renderedTemplates = renderedTemplates
            };
            // The renderedTemplates list is not a simple value, so with files attached it travels
            // as a form field holding its JSON text.
            var response = GetAPIResponse(authToken, "template/save-rendering-files", values, files);
            if (response.Data != null)
            {
                return JArray.FromObject(response.Data).ToObject<List<RenderedTemplate>>();
            }
            // IsValid is not consulted here: any non-null Data is returned, and a null Data throws
            // even if the response was valid.
            throw new Exception(response.Message);
        }


        public static List<PrintQueue> GetPrintQueueByPrinter(string authToken, Guid printerID)
        {
            var values = new
            {
                printerID = printerID,
            };
            var response = GetAPIResponse(authToken, "printer/get-queue-by-printer", values);
            if (response.IsValid)
            {
                return JArray.FromObject(response.Data).ToObject<List<PrintQueue>>();
            }
            throw new Exception(response.Message);
        }
        public static List<PrintQueue> GetPrintQueueByLocation(string authToken, Guid locationID)
        {
            var values = new
            {
                locationID = locationID,
            };
            var response = GetAPIResponse(authToken, "printer/get-queue-by-location", values);
            if (response.IsValid)
            {
                return JArray.FromObject(response.Data).ToObject<List<PrintQueue>>();
            }
            throw new Exception(response.Message);
        }

        public static List<Printer> GetAllPrintersByLocation(string authToken, Guid locationID)
        {
            var values = new
            {
                locationID = locationID,
            };
            var response = GetAPIResponse(authToken, "printer/get-all-by-location", values);
            if (response.IsValid)
            {
                return JArray.FromObject(response.Data).ToObject<List<Printer>>();
            }
            throw new Exception(response.Message);
        }

        public static Printer GetDefaultPrinterByLocation(string authToken, Guid locationID)
        {
            var values = new
            {
                locationID = locationID,
            };
            var response = GetAPIResponse(authToken, "printer/get-default-by-location", values);
            if (response.IsValid)
            {
                // The default printer comes back as a single object, so it is read through JObject
                // rather than JArray.
                return JObject.FromObject(response.Data).ToObject<Printer>();
            }
            throw new Exception(response.Message);
        }

        public static bool GetActivePrintCancellations(string authToken, Guid locationID)
        {
            var values = new
            {
                locationID = locationID, // location.GUID
            };
            var response = GetAPIResponse(authToken, "printer/check-for-cancels", values);
            if (response.IsValid)
            {
                // Data is read as text. A null counts as false, "true" or "false" in any letter
                // case parse, and any other text makes bool.Parse throw FormatException.
                var value = response.Data?.ToString();
                return bool.Parse(value ?? "false");
            }
            throw new Exception(response.Message);
        }

        public static bool CancelActivePrintJobs(string authToken, Guid locationID)
        {
            var values = new
            {
                locationID = locationID, // location.GUID
            };
            var response = GetAPIResponse(authToken, "printer/check-for-cancels", values);
            if (response.IsValid)
            {
                var value = response.Data?.ToString();
                return bool.Parse(value ?? "false");
            }
            throw new Exception(response.Message);
        }

        public static bool RestorePrinting(string authToken, Guid locationID)
        {
            var values = new
            {
                locationID = locationID, // location.GUID
            };
            var response = GetAPIResponse(authToken, "printer/clear-cancellations", values);
            if (response.IsValid)
            {
                var value = response.Data?.ToString();
                return bool.Parse(value ?? "false");
            }
            throw new Exception(response.Message);
        }

        public static List<PhotoTemplate> GetAllPhotoTemplates(string authToken, Guid accountID)
        {
            var values = new
            {
                accountID = accountID
            };
            var response = GetAPIResponse(authToken, "template/get-all-by-account", values);
            if (response.IsValid)
            {
                return JArray.FromObject(response.Data).ToObject<List<PhotoTemplate>>();
            }
            throw new Exception(response.Message);
        }

        public static List<PhotoTemplate> GetActivePhotoTemplates(string authToken, Guid accountID, Guid locationID)
        {
            var values = new
            {
                accountID = accountID,
                locationID = locationID,
            };
            var response = GetAPIResponse(authToken, "template/get-active-by-location", values);
            if (response.IsValid)
            {
                var ts = JArray.FromObject(response.Data).ToObject<List<PhotoTemplate>>();
                // PostLoad is called on every deserialized template before the list is returned.
                ts.ForEach(t => t.PostLoad());
                return ts;
            }
            throw new Exception(response.Message);
        }
        public static List<FileTemplate> GetActivePhotoTemplatesV2(string authToken, Guid accountID, Guid locationID)
        {
            var values = new
            {
                accountID = accountID,
                locationID = locationID,
            };
            var response = GetAPIResponse(authToken, "template/v2/get-active-by-location", values);
            if (response.IsValid)
            {
                var serializer = new JsonSerializer();
                // A fresh serializer carrying LayerComponentConverter is passed to ToObject, so
                // layer components inside each FileTemplate are read through that converter.
                serializer.Converters.Add(new LayerComponentConverter());
                var ts = JArray.FromObject(response.Data).ToObject<List<FileTemplate>>(serializer);
                ts.ForEach(t => t.PostLoad());
                return ts;
            }
            throw new Exception(response.Message);
        }

        public static List<Location> GetLocationsByUser(string authToken, Guid guid)
        {
            var values = new
            {
                userID = guid
            };
            var response = GetAPIResponse(authToken, "location/get-by-user", values);
            if (response.IsValid)
            {
                return JArray.FromObject(response.Data).ToObject<List<Location>>();
            }
            throw new Exception(response.Message);
        }

        public static APISession Login(string email, string password)
        {
            var values = new
            {
                email = email,
                password = password,
            };
            // No session exists before login, so the auth token passed is null.
            var response = GetAPIResponse(null, "user/authenticate", values);
            if (response.IsValid)
            {
                // The session sits under the "session" key of Data rather than being Data itself.
                return JToken.FromObject(response.Data)["session"].ToObject<APISession>();
            }
            throw new Exception(response.Message);
        }

        public static bool Logout(string authToken)
        {
            var response = GetAPIResponse(authToken, "user/logout", new { });
            // Logout reports failure as false instead of throwing.
            return response.IsValid;
        }

        public static APISession CreateLocationSession(string authToken, Guid locationID)
        {
            var values = new
            {
                locationID = locationID,
            };
            var response = GetAPIResponse(authToken, "location/create-session", values);
            if (response.IsValid)
            {
                // Unlike Login, the session here is Data itself, not a "session" key within it.
                return JToken.FromObject(response.Data).ToObject<APISession>();
            }
            throw new Exception(response.Message);
        }

        public static T Update<T>(string authToken, T item, string controller = default) where T : BaseItem
        {
            // The endpoint is controller/update/guid, with the controller defaulting to the
            // lower-cased type name: a Photo with GUID g goes to "photo/update/g".
            var endpoint = string.Join("/", new List<object>() { controller ?? item.GetType().Name.ToLower(), "update", item.GUID });
            var response = GetAPIResponse(authToken, endpoint, item);
            if (response.IsValid && response.Data != null)
            {
                var newItem = JObject.FromObject(response.Data).ToObject<T>();
                // Recast is applied to the caller's instance with the server's copy, and that same
                // instance is returned.
                item.Recast(newItem);
                return item;
            }
            throw new Exception(response.Message);
        }

        public static bool Delete<T>(string authToken, T item, string controller = default) where T : BaseItem
        {
            // Built like the update path, giving for example "photo/delete/g". The whole item is
            // still sent as the body.
            var endpoint = string.Join("/", new List<object>() { controller ?? item.GetType().Name.ToLower(), "delete", item.GUID });
            var response = GetAPIResponse(authToken, endpoint, item);
            if (response.IsValid && response.Data != null)
            {
                // Success needs both IsValid and a non-null Data, and Data's own boolean value
                // becomes the result.
                return JToken.FromObject(response.Data).ToObject<bool>();
            }
            throw new Exception(response.Message);
        }


        /// <summary>
        /// Return the client's IP Address
        /// </summary>
        /// <returns></returns>
        public static string GetIPAddress(HttpRequest request)
        {
            // A proxy's X-Forwarded-For value is preferred, with REMOTE_ADDR as the fallback. When
            // no request is passed, the current HttpContext's request is used.
            var ip = (request ?? HttpContext.Current?.Request)?.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = (request ?? HttpContext.Current?.Request)?.ServerVariables["REMOTE_ADDR"];
            }

            // Only an IPv4 address with a port has one colon; an IPv6 address is kept whole.
            if (!ip.Contains(":") || ip.IndexOf(":") != ip.LastIndexOf(":"))
            {
                return ip;
            }

            return ip.Substring(0, ip.IndexOf(":"));
        }

        /// <summary>
        /// Turns an object into a dictionary of its public properties for sending to a given user.
        /// Simple values and dictionaries pass through unchanged, and a BaseItem is replaced by
        /// what GetAuthorizedItem returns for that user. A list becomes a list of recursively built
        /// dictionaries with null entries dropped, and any other object is flattened the same way.
        /// </summary>
        public static Dictionary<string, object> GetSecureResponse(object response, User user)
        {
            var dict = new Dictionary<string, object>();

            var props = response.GetType().GetProperties();
            foreach (var prop in props)
            {
                var key = prop.Name;
                var value = prop.GetValue(response);
                object propObj = null;
                if (value.IsBaseType() || value.IsDictionary())
                {
                    propObj = value;
                }
                else if (value is BaseItem baseItem)
                {
                    propObj = baseItem.GetAuthorizedItem(user);
                }
                else if (value.IsList())
                {
                    var listObj = (IList)value;
                    var propList = new List<Dictionary<string, object>>();
                    foreach (var listItemObj in listObj)
                    {
                        if (listItemObj != null)
                        {
                            propList.Add(APIUtil.GetSecureResponse(listItemObj, user));
                        }
                    }
                    propObj = propList;
                }
                else if (value != null)
                {
                    propObj = APIUtil.GetSecureResponse(value, user);
                }
                // Every property gets a key. A value matching none of the branches stays null
                // under its name.
                dict.Add(key, propObj);
            }

            return dict;
        }

        public static APIResponse GetAPIResponse(string authToken, string localEndpoint, object body = default, List<APIFile> files = default, string method = "POST", Dictionary<string, string> extraHeaders = null)
        {
            // Every request carries the token under "noe-auth". Extra headers are added after it,
            // and an extra header also named "noe-auth" makes Dictionary.Add throw
            // ArgumentException.
            var headers = new Dictionary<string, string>()
            {
                {"noe-auth", authToken }
            };

            // The body's properties become a dictionary, which GetWebResponse either serializes
            // whole as JSON or splits into form fields.
            var values = body != null ? body.GetPropertiesAsDictionary() : null;

            var BaseURL = PropsUtil.API_URL;

            if (extraHeaders is object)
            {
                foreach (var kvp in extraHeaders)
                {
                    headers.Add(kvp.Key, kvp.Value);
                }
            }

            // The URL is the base URL and the endpoint joined by a slash: base B and
            // "photo/upload" give "B/photo/upload".
            var output = GetWebResponse(string.Join("/", new string[] { BaseURL, localEndpoint }), values, files, method, headers);
            return JsonConvert.DeserializeObject<APIResponse>(output);
        }

        /// <summary>
        /// Sends one HTTP request and returns the response body as text. Calls block on .Result,
        /// and the status code is not checked, so error replies are returned like any other.
        /// </summary>
        public static string GetWebResponse(string endpoint, Dictionary<string, object> values = null, List<APIFile> files = null, string method = "POST", Dictionary<string, string> headers = null)
        {
            try
            {
                using (var client = new HttpClient { BaseAddress = new Uri(endpoint) })
                {
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    if (headers is object && headers.Count > 0)
                    {
                        foreach (var header in headers)
                        {
                            client.DefaultRequestHeaders.Add(header.Key, header.Value);
                        }
                    }
                    HttpResponseMessage response = null;

                    HttpContent content = null;
                    var contentDict = new Dictionary<string, StringContent>();
                    var dataContent = new MultipartFormDataContent();
                    if (values is object)
                    {
                        var objAsString = JsonConvert.SerializeObject(values);
                        // With values and no files this JSON body is what gets sent. Once files
                        // are present, the multipart content built below replaces it.
                        content = new ByteArrayContent(Encoding.UTF8.GetBytes(objAsString)) { Headers = { ContentType = new MediaTypeHeaderValue("application/json") } };
                        if (files != null && files.Any())
                        {
                            foreach (var kvp in values)
                            {
								if (kvp.Value != null)
								{
									// Simple values are sent by ToString, so a Guid goes as its
									// 36-character text, while objects and lists are sent as JSON
									// text. Null values are left out entirely.
									if (kvp.Value.IsBaseType())
									{
										contentDict.Add(kvp.Key, new StringContent(kvp.Value.ToString()));
									}
									else
									{
										contentDict.Add(kvp.Key, new StringContent(JsonConvert.SerializeObject(kvp.Value)));
									}
								}
                            }
                        }
                    }
                    if (files is object)
                    {
                        // Each file i adds three parts named file{i}, fileDate{i} and fileTags{i}:
                        // the first file gives file0, fileDate0 and fileTags0. The date is
                        // formatted by DateTime.ToString in the current culture, and the tags as a
                        // JSON array.
                        var ctr = 0;
                        foreach (var file in files)
                        {
                            dataContent.Add(new ByteArrayContent(file.Bytes, 0, file.Bytes.Length), "file" + ctr, file.FileName);
                            dataContent.Add(new StringContent(file.DateCreated.ToString()), "fileDate" + ctr);
                            dataContent.Add(new StringContent(JsonConvert.SerializeObject(file.Tags)), "fileTags" + ctr);
                            ++ctr;
                        }
                        content = dataContent;
                    }
                    if (contentDict.Count > 0)
                    {
                        if (contentDict.Count == 1)
                        {
                            content = contentDict.Values.First();
                        }
                        else
                        {
                            // Several form fields are added to the same multipart content, after
                            // the file parts.
                            foreach (var kvp in contentDict)
                            {
                                dataContent.Add(kvp.Value, kvp.Key);
                            }
                            content = dataContent;
                        }
                    }

                    // GET and DELETE send no body, so values and files are dropped for them. Any
                    // method name other than GET, PUT or DELETE is sent as POST.
                    switch (method.ToUpper())
                    {
                        case "GET":
                            // The full endpoint was stored as BaseAddress, so each request targets
                            // it directly.
                            response = client.GetAsync(client.BaseAddress).Result;
                            break;
                        case "PUT":
                            response = client.PutAsync(client.BaseAddress, content).Result;
                            break;
                        case "DELETE":
                            response = client.DeleteAsync(client.BaseAddress).Result;
                            break;
                        default:
                            response = client.PostAsync(client.BaseAddress, content).Result;
                            break;
                    }

                    return response.Content.ReadAsStringAsync().Result;
                }
            }
            catch (WebException we)
            {
                // When the failure carries an HTTP response, its status description becomes the
                // message, with the WebException as the inner exception. Otherwise the original
                // exception is rethrown unchanged.
                var httpResponse = (HttpWebResponse)we?.Response;
                if (httpResponse is object)
                {
                    throw new Exception(httpResponse?.StatusDescription ?? string.Empty, we);
                }
                throw;
            }

        }

    }
}
