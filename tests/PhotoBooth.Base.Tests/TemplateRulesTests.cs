/*
 * Checks template rules in the Base library without rendering anything: parsing of colours and
 * opacity, the replacement tokens a TemplateInfo builds from a photo or from defaults, how Recast
 * copies one PhotoTemplate into another, and how a FileTemplate round-trips through its raw
 * fields. Each test builds its inputs in memory and asserts directly on the returned values.
 */
using PhotoBooth.Base.Models;
using PhotoBooth.Base.Models.Template;
using PhotoBooth.Base.Models.Template.V2;
using PhotoBooth.Base.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Xunit;

namespace PhotoBooth.Base.Tests
{
    public class TemplateRulesTests
    {
        [Fact]
        public void ColoursParseHexAndNamesFallBackToBlackAndTakeOpacity()
        {
            Assert.Equal(Color.White.ToArgb(), LayerComponent.GetColor("#fff").ToArgb());
            Assert.Equal(Color.FromArgb(0x5b, 0xfd, 0x00).ToArgb(), LayerComponent.GetColor("#5bfd00").ToArgb());
            Assert.Equal(Color.Red.ToArgb(), LayerComponent.GetColor("Red").ToArgb());
            // Five hex digits match neither the three-digit nor the six-digit form, so the result
            // falls back to black, as an unknown name does.
            Assert.Equal(Color.Black.ToArgb(), LayerComponent.GetColor("#12345").ToArgb());
            Assert.Equal(Color.Black.ToArgb(), LayerComponent.GetColor("notacolour").ToArgb());
            // Opacity is a percentage of full alpha, so 80 gives 255 × 0.8 = 204.
            Assert.Equal(204, LayerComponent.GetColor("#fff", 80).A);

            var v1 = new ColorTemplateComponent();
            // The older component applies the same percentage rule but drops the fraction: 255 ×
            // 0.65 = 165.75 gives alpha 165 on pure blue.
            Assert.Equal(Color.FromArgb(165, 0, 0, 255), v1.GetColor("Blue", 65));
            Assert.Equal(Color.Black.ToArgb(), v1.GetColor(null).ToArgb());

            // GetOpacity accepts either a fraction or a percentage, and both 0.5 and 50 come out
            // as one half.
            Assert.Equal(0.5, new ColorBlockLayerComponent { Opacity = 0.5 }.GetOpacity());
            Assert.Equal(0.5, new ColorBlockLayerComponent { Opacity = 50 }.GetOpacity());
        }

        [Fact]
        public void TokenValuesComeFromThePhotoInEasternTimeOrFromDefaults()
        {
            var template = new PhotoTemplate(100, 100);
            // With no photos the tokens take default values, and SHORT_ID is the last three digits
            // of the ID.
            var none = new TemplateInfo { Photos = new List<Photo>() }.GetReplaceTokens(template);
            Assert.Equal("12345", none["ID"]);
            Assert.Equal("345", none["SHORT_ID"]);
            var eastern = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
            var now = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, eastern);
            // The tokens were built before now was read, so a minute boundary between the two can
            // leave NOW_TIME one minute behind. The next check is the reverse, because its call
            // comes after now is read.
            Assert.Contains(none["NOW_TIME"], new[] { now.AddMinutes(-1).ToShortTimeString(), now.ToShortTimeString() });
            Assert.Contains(BaseUtil.ReplaceTextContent("{{NOW_TIME}}", template, (Photo)null), new[] { now.ToShortTimeString(), now.AddMinutes(1).ToShortTimeString() });

            // 02:30 UTC less four hours is 22:30 on the day before, and that earlier day is what
            // TAKEN_DATE is checked against.
            var photo = new Photo { ID = 12345678, URL = "https://cdn.test/IMG_1.JPG", DateCreated = new DateTime(2024, 7, 1, 2, 30, 0, DateTimeKind.Utc) };
            var tokens = new TemplateInfo { Photos = new List<Photo> { photo } }.GetReplaceTokens(template);
            // ID 12345678 keeps its last three digits, 678, and NAME is the last segment of the
            // URL path.
            Assert.Equal("678", tokens["SHORT_ID"]);
            Assert.Equal("IMG_1.JPG", tokens["NAME"]);
            // Without a taken date the created date stands in, at UTC-4 in summer.
            Assert.Equal(new DateTime(2024, 6, 30).ToShortDateString(), tokens["TAKEN_DATE"]);

            Assert.Equal("678 IMG_1.JPG", BaseUtil.ReplaceTextContent("{{SHORT_ID}} {{NAME}}", template, photo));
            // Without a photo NAME becomes empty, so 345 runs straight into the space, while an
            // unknown token is left untouched.
            Assert.Equal("345 {{OTHER}}", BaseUtil.ReplaceTextContent("{{SHORT_ID}}{{NAME}} {{OTHER}}", template, (Photo)null));
        }

        [Fact]
        public void RecastCopiesListsIntoNewItemsAndKeepsValuesTheSourceLacks()
        {
            var accountID = Guid.NewGuid();
            var source = new PhotoTemplate
            {
                Name = "New",
                TemplatePhotos = new List<Photo> { new Photo { URL = "a.png" }, new Photo { URL = "b.png" } },
                TokensUsed = new List<string> { "ID" },
            };
            var target = new PhotoTemplate { Name = "Old", AccountID = accountID };
            var targetPhotos = target.TemplatePhotos;

            // The source sets no AccountID, so the target keeps its own, while Name is
            // overwritten.
            target.Recast(source);

            Assert.Equal("New", target.Name);
            Assert.Equal(accountID, target.AccountID);
            // Recast refills the target's existing list instance instead of taking the source's
            // list, and each item is a new Photo with the same URL.
            Assert.Same(targetPhotos, target.TemplatePhotos);
            Assert.Equal(new[] { "a.png", "b.png" }, target.TemplatePhotos.Select(p => p.URL));
            Assert.NotSame(source.TemplatePhotos[0], target.TemplatePhotos[0]);
            Assert.Equal(new[] { "ID" }, target.TokensUsed);
        }

        [Fact]
        public void FileTemplatePreSaveWritesWhatPostLoadReadsBack()
        {
            // Two layers, one text and one QR code, are built from anonymous objects. PreSave then
            // writes layers, static images and tokens into the Raw properties that a second
            // FileTemplate is given.
            var template = TemplateRenderingTests.LoadV2(
                TemplateRenderingTests.Layer(10, 20, 30, 40, new { LayerType = "TextBlock", Text = "{{ID}}", Alignment = "Center" }),
                TemplateRenderingTests.Layer(0, 0, 100, 100, new { LayerType = "QRCode", URL = "x", Opacity = 50 }));
            template.StaticImages.Add(new Photo { URL = "https://cdn.test/logo.png" });
            template.PreSave();

            // Only the three raw values are copied, so everything PostLoad recovers must have been
            // written by PreSave.
            var copy = new FileTemplate { RawLayers = template.RawLayers, RawStaticImages = template.RawStaticImages, RawTokens = template.RawTokens };
            copy.PostLoad();

            var text = Assert.IsType<TextBlockLayerComponent>(copy.Layers[0].Component);
            Assert.Equal(TextAlignment.Center, text.Alignment);
            Assert.Equal(30, copy.Layers[0].Position.BottomRight.X);
            Assert.Equal(50, Assert.IsType<QRCodeLayerComponent>(copy.Layers[1].Component).Opacity);
            Assert.Equal("https://cdn.test/logo.png", copy.StaticImages.Single().URL);
            Assert.Equal(new[] { "ID" }, copy.TokensUsed);

            // A FileTemplate with no raw data loads to empty collections, not to nulls.
            var empty = new FileTemplate();
            empty.PostLoad();
            Assert.Empty(empty.Layers);
            Assert.Empty(empty.StaticImages);
        }
    }
}
