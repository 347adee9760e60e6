/*
 * Renders templates into bitmaps and checks the pixel colours at known points. One test renders a
 * V1 preset and also checks its HTML and its saved file; others load V2 templates from API-shaped
 * JSON. The helpers make solid-colour PNGs and a blue guest photo whose bytes are set locally.
 * AssertNear compares colours within a small tolerance, and LoadV2 sends anonymous data through
 * the same JSON path an API response takes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhotoBooth.Base.API;
using PhotoBooth.Base.Models;
using PhotoBooth.Base.Models.Template;
using PhotoBooth.Base.Models.Template.V2;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace PhotoBooth.Base.Tests
{
    public class TemplateRenderingTests
    {
        /// <summary>
        /// The Graphics is disposed before Save so the fill is complete; the default 30x20 size is
        /// small because rendering scales the image to its layer.
        /// </summary>
        internal static byte[] SolidPng(Color color, int width = 30, int height = 20)
        {
            using (var bmp = new Bitmap(width, height))
            using (var ms = new MemoryStream())
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(color);
                }
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// SetLocalBytes supplies the blue PNG, and the tests expect blue where the photo lies, so
        /// rendering uses these bytes. The ID 4242 is what the token checks look for.
        /// </summary>
        internal static Photo GuestPhoto()
        {
            var photo = new Photo
            {
                ID = 4242,
                GUID = Guid.NewGuid(),
                URL = "https://cdn.test/guest.jpg",
                DateCreated = new DateTime(2024, 1, 15, 3, 0, 0, DateTimeKind.Utc),
            };
            photo.SetLocalBytes(SolidPng(Color.Blue));
            return photo;
        }

        /// <summary>
        /// Alpha is ignored, and each channel may differ by up to 3 to allow for rounding when
        /// layers are blended.
        /// </summary>
        internal static void AssertNear(Color expected, Color actual)
        {
            Assert.True(Math.Abs(expected.R - actual.R) <= 3 && Math.Abs(expected.G - actual.G) <= 3 && Math.Abs(expected.B - actual.B) <= 3,
                $"expected {expected}, got {actual}");
        }

        [Fact]
        public void V1PresetRendersPhotoBandLogoAndTokensAndSavesByPattern()
        {
            var photo = GuestPhoto();
            var info = new TemplateInfo { Photos = new List<Photo> { photo } };
            // The last argument is the file name pattern, which gives guest-4242.jpg further down.
            var template = new TestTemplate().GenerateTemplate(GenTemplateType.TopStripe, 0, "Top", "guest-{{ID}}");
            template.TemplatePhotos[0].SetLocalBytes(SolidPng(Color.Red));

            // SaveFile below writes this same cached bitmap, so it is not disposed here.
            var bmp = template.RenderImage(info);
            Assert.Equal(new Size(1200, 800), bmp.Size);
            // The photo fills the 1200x800 canvas; y = 30 lies above the band, which starts at 5%
            // of 800 = 40, and x = 1150 lies right of the logo.
            AssertNear(Color.Blue, bmp.GetPixel(600, 600));
            AssertNear(Color.Blue, bmp.GetPixel(1150, 30));
            // #5bfd00 at opacity 85 (alpha 216) over the blue photo, in the band at 5%-20%.
            AssertNear(Color.FromArgb(77, 214, 39), bmp.GetPixel(1150, 100));
            // The logo (template photo 0) covers 10%-40% x 6%-21%, over the band.
            AssertNear(Color.Red, bmp.GetPixel(300, 100));

            var html = template.RenderHTML(info);
            // The ID token is filled in; the expected date is the short date of the day before the
            // photo's UTC creation date, whose time lies early in that day.
            Assert.Contains(">4242</div>", html);
            Assert.Contains(">" + new DateTime(2024, 1, 14).ToShortDateString() + "</div>", html);
            // No unfilled token braces may remain anywhere in the HTML.
            Assert.DoesNotContain("{{", html);
            // A QR component's HTML ends with its closing div and a newline.
            Assert.EndsWith("</div>" + Environment.NewLine, new QRCodeComponent { URL = "x" }.RenderHTML(TemplateComponentPosition.FullCanvas, template, info));

            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                // The returned path is checked as well as the file, which must be a JPEG at the
                // full 1200 px width; the finally block removes the folder even when an assertion
                // fails.
                var path = template.SaveFile(dir, info);
                Assert.Equal(Path.Combine(dir, "guest-4242.jpg"), path);
                using (var saved = Image.FromFile(path))
                {
                    Assert.Equal(ImageFormat.Jpeg, saved.RawFormat);
                    Assert.Equal(1200, saved.Width);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// The data is serialized into an APIResponse and its Data converted with
        /// LayerComponentConverter, so LayerType picks each component class. PostLoad then turns
        /// the raw JSON fields into layers and tokens.
        /// </summary>
        internal static FileTemplate LoadV2(params object[] layers)
        {
            var data = new[]
            {
                new
                {
                    ID = 7,
                    GUID = Guid.NewGuid(),
                    Name = "Sample",
                    TemplateType = "Print",
                    WidthPx = 400,
                    HeightPx = 300,
                    RawLayers = JsonConvert.SerializeObject(layers),
                    RawStaticImages = "[]",
                    RawTokens = "[\"ID\"]",
                },
            };
            var response = JsonConvert.DeserializeObject<APIResponse>(JsonConvert.SerializeObject(new { Data = data, IsValid = true }));

            var serializer = new JsonSerializer();
            serializer.Converters.Add(new LayerComponentConverter());
            var ts = JArray.FromObject(response.Data).ToObject<List<FileTemplate>>(serializer);
            ts.ForEach(t => t.PostLoad());
            return ts.Single();
        }

        /// <summary>
        /// Corners are percentages of the canvas: on 400x300, 50 across and 50 down is the pixel
        /// (200, 150).
        /// </summary>
        internal static object Layer(double left, double top, double right, double bottom, object component)
        {
            return new { Position = new { TopLeft = new { X = left, Y = top }, BottomRight = new { X = right, Y = bottom } }, Component = component };
        }

        [Fact]
        public void V2TemplateFromTheApiDrawsItsLayersInOrder()
        {
            var template = LoadV2(
                Layer(0, 0, 100, 100, new { LayerType = "ColorBlock", Color = "#ff0000" }),
                Layer(0, 0, 50, 50, new { LayerType = "Image", ImageType = "Dynamic", Index = 0 }),
                Layer(50, 0, 100, 20, new { LayerType = "TextBlock", Text = "ID {{ID}}" }),
                Layer(50, 50, 100, 100, new { LayerType = "QRCode", URL = "https://photos.test/{{GUID}}" }));

            Assert.Equal(new[] { typeof(ColorBlockLayerComponent), typeof(ImageLayerComponent), typeof(TextBlockLayerComponent), typeof(QRCodeLayerComponent) },
                template.Layers.Select(l => l.Component.GetType()));
            // The position keeps its percentage after loading and is not converted to pixels.
            Assert.Equal(50, template.Layers[3].Position.TopLeft.Y);
            Assert.Equal(new[] { "ID" }, template.TokensUsed);

            template.DynamicImages.Add(GuestPhoto());
            // The token takes the guest photo's ID only once the photo is in DynamicImages.
            Assert.Equal("ID 4242", template.GetText(((TextBlockLayerComponent)template.Layers[2].Component).Text));

            using (var bmp = template.Render())
            {
                Assert.Equal(new Size(400, 300), bmp.Size);
                // (100, 75) lies in the image layer, which covers 0-50% in both directions, while
                // (100, 200) lies below it on the red block.
                AssertNear(Color.Blue, bmp.GetPixel(100, 75));
                AssertNear(Color.Red, bmp.GetPixel(100, 200));
                // The text layer covers x 200-400 and y 0-60 (20% of 300); a pixel low in both red
                // and green cannot come from the red block, so the text must have been drawn.
                var text = Pixels(bmp, new Rectangle(200, 0, 200, 60));
                Assert.Contains(text, c => c.R < 100 && c.G < 100);
                // The QR code covers its whole layer: white quiet zone and black modules, no red.
                var qr = Pixels(bmp, new Rectangle(200, 150, 200, 150));
                Assert.Contains(qr, c => c.R < 60 && c.G < 60 && c.B < 60);
                Assert.Contains(qr, c => c.R > 200 && c.G > 200 && c.B > 200);
                Assert.DoesNotContain(qr, c => c.R > 200 && c.G < 60);
            }
        }

        [Fact]
        public void V2LayersTakeAFractionOpacity()
        {
            var template = LoadV2(
                Layer(0, 0, 100, 100, new { LayerType = "ColorBlock", Color = "#ff0000" }),
                Layer(0, 0, 50, 100, new { LayerType = "Image", ImageType = "Dynamic", Index = 0, Opacity = 0.5 }),
                Layer(50, 0, 100, 100, new { LayerType = "ColorBlock", Color = "#0000ff", Opacity = 0.5 }));
            template.DynamicImages.Add(GuestPhoto());

            using (var bmp = template.Render())
            {
                // Half the blue photo over red is 255×0.5 ≈ 127.5 in R and B, which rounds one way
                // here and the other for the half-blue block at (300, 150); the tolerance accepts
                // both.
                AssertNear(Color.FromArgb(127, 0, 128), bmp.GetPixel(100, 150));
                AssertNear(Color.FromArgb(128, 0, 127), bmp.GetPixel(300, 150));
            }
        }

        [Fact]
        public void V2ImageIndexPastTheListThrows()
        {
            var template = LoadV2(
                Layer(0, 0, 100, 100, new { LayerType = "Image", ImageType = "Dynamic", Index = 1 }),
                Layer(0, 0, 100, 100, new { LayerType = "Image", ImageType = "Static", Index = 0 }));
            template.DynamicImages.Add(GuestPhoto());

            // Index 1 with only one dynamic image throws; after the first layer is removed, a
            // static index 0 with an empty static image list throws the same message.
            Assert.Equal("Image not found", Assert.Throws<Exception>(() => template.Render()).Message);
            template.Layers.RemoveAt(0);
            Assert.Equal("Image not found", Assert.Throws<Exception>(() => template.Render()).Message);
        }

        private static List<Color> Pixels(Bitmap bmp, Rectangle rect)
        {
            var result = new List<Color>();
            // Pixels are collected column by column; the tests only ask whether some pixel
            // matches, so the order does not matter.
            for (int x = rect.Left; x < rect.Right; x++)
            {
                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    result.Add(bmp.GetPixel(x, y));
                }
            }
            return result;
        }
    }
}
