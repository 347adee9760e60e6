/*
 * Checks model rules and utilities: raw JSON fields that turn back into objects, RecastUtil's
 * copying, the nesting kept by secure responses, and the encoding of a POST body, which is caught
 * by a local HttpListener.
 */
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Print;
using PhotoBooth.Base.Models.Store;
using PhotoBooth.Base.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace PhotoBooth.Base.Tests
{
    public class ModelRulesTests
    {
        /// <summary>
        /// Source and Target share Bytes, but their Count properties differ in type (long against
        /// int?), which lets a test show that Recast skips a property whose type does not match.
        /// Inner gives the secure response test a nested object.
        /// </summary>
        public class Source
        {
            public byte[] Bytes { get; set; }
            public long Count { get; set; }
            public Source Inner { get; set; }
        }

        public class Target
        {
            public byte[] Bytes { get; set; }
            public int? Count { get; set; }
        }

        [Fact]
        public void StoredValuesComeBackFromTheirRawForms()
        {
            var permissions = new UserPermissions("{\"FullAccess\":true,\"ViewAccess\":false}");
            Assert.True(permissions.HasFullAccess);
            Assert.False(permissions.ViewAccess);

            var product = new Product { PrintConfig = new PrintConfig { WidthPx = 1800, HeightPx = 1200 } };
            // PreSave writes the raw fields and PostLoad rebuilds PrintConfig from them on a fresh
            // product; 1800 / 1200 gives the expected ratio of 1.5.
            product.PreSave();
            var loaded = new Product { RawDiscounts = product.RawDiscounts, RawPrintConfig = product.RawPrintConfig };
            loaded.PostLoad();
            Assert.Equal(1.5, loaded.PrintConfig.Ratio);

            // An empty raw string must give an empty list, not an exception.
            Assert.Empty(new Printer { RawSizes = "" }.Sizes);
        }

        [Fact]
        public void RecastCopiesArraysAndSkipsPropertiesOfAnotherType()
        {
            var source = new Source { Bytes = new byte[] { 1, 2 }, Count = 3 };
            var target = RecastUtil.Recast<Target>(source);

            Assert.Equal(source.Bytes, target.Bytes);
            Assert.NotSame(source.Bytes, target.Bytes);
            // The long Count of 3 is not converted into the int? property, so the property stays
            // null.
            Assert.Null(target.Count);
        }

        [Fact]
        public void SecureResponsesKeepNestedObjects()
        {
            var response = APIUtil.GetSecureResponse(new Source { Inner = new Source { Count = 5 } }, null);

            // The nested object comes back as a dictionary, and its Count keeps its long type,
            // hence 5L.
            Assert.Equal(5L, ((Dictionary<string, object>)response["Inner"])["Count"]);
        }

        [Fact]
        public void PostSendsTheBodyAsUtf8Json()
        {
            // Port 0 lets the OS pick a free port; the socket is released again so HttpListener
            // can take that port.
            var port = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            port.Start();
            var url = $"http://localhost:{((IPEndPoint)port.LocalEndpoint).Port}/";
            port.Stop();
            using (var listener = new HttpListener { Prefixes = { url } })
            {
                listener.Start();
                // GetContext blocks until a request arrives, so it waits on a task started before
                // the POST is sent.
                var received = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    var body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    context.Response.Close(Encoding.UTF8.GetBytes("ok"), false);
                    return context.Request.ContentType + " " + body;
                });

                Assert.Equal("ok", WebUtil.GetHttpPOSTResponse(url, "{\"name\":\"Zoë\"}", false));
                // The non-ASCII character checks that the body arrives as UTF-8, and the content
                // type must be exactly application/json with no charset.
                Assert.Equal("application/json {\"name\":\"Zoë\"}", received.Result);
            }
        }
    }
}
