/*
 * Builds ready-made PhotoTemplate layouts for each GenTemplateType, each with a canvas size, a
 * template type and a stack of layers over the booth photo. Every call creates its own component
 * objects and photo list, so templates from separate calls share no layers, though all use the
 * static FullCanvas position. Layers draw in the order they are added: the main photo, added
 * first, sits at the bottom and the text, added last, sits on top. Positions are canvas
 * percentages, which the base component turns into pixels when rendering.
 */
using PhotoBooth.Base.Models.Template;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PhotoBooth.Base.Models.Template
{
    public class TestTemplate
    {
        /// <summary>
        /// photo is the lookup number for the booth photo layer, and name and pattern become the
        /// template's Name and FileNamePattern.
        /// </summary>
        public PhotoTemplate GenerateTemplate(GenTemplateType tType, int photo, string name, string pattern)
        {
            // This is a Dynamic lookup using the caller's number. It is added first at FullCanvas
            // in every layout, and its default Opacity of 100 means it draws without a colour
            // matrix.
            var templateMainPhotoComponent = new PhotoTemplateComponent(new PhotoLookup(PhotoLookupType.Dynamic, photo));

            // These opacities become the colour's alpha at 2.55 per percent. For example, 85 gives
            // alpha 216 and 92.5 gives 235. The default of 100 keeps the colour opaque.
            var templateGreenColorComponent = new ColorTemplateComponent() { Color = "#5bfd00", Opacity = 85 };
            var templateRedColorComponent = new ColorTemplateComponent() { Color = "#fd0000", Opacity = 92.5 };
            // This black band is fully opaque, so it hides the photo under it; only the two
            // holiday stripe layouts use it.
            var templateBlackColorComponent = new ColorTemplateComponent() { Color = "#000", Opacity = 100 };
            // This dark band is used only as the top band of the AH small-screen layout; at
            // Opacity 80 the photo shows through it.
            var templateDarkColorComponent = new ColorTemplateComponent() { Color = "#000", Opacity = 80 };
            // One opaque black object serves as both boxes behind the bottom text in the two
            // small-screen layouts.
            var templateDarkPureColorComponent = new ColorTemplateComponent() { Color = "#000" };


            // The Template lookups in this method use numbers 0 to 11, and the photos list below
            // has twelve entries.
            var templateLogo = new PhotoTemplateComponent(new PhotoLookup(PhotoLookupType.Template, 0));
            var templateInspireLogo = new PhotoTemplateComponent(new PhotoLookup(PhotoLookupType.Template, 11));

            // White date text. At FontSizePct 120 it draws at 39.6 points on a 1200-pixel canvas
            // and 19.8 on a 600-pixel one, and it is centred only in the HTML.
            var templateDateComponent = new TextTemplateComponent() { 
                Text = "{{TAKEN_DATE}}", 
                Color = "#FFF", 
                FontSizePct = 120, 
                Alignment = TextAlignment.Center ,
                FontFamily = "Helvetica"
            };
            // Same style as the date, with the time placeholder; only the two small-screen layouts
            // use it.
            var templateTimeComponent = new TextTemplateComponent()
            {
                Text = "{{TAKEN_TIME}}",
                Color = "#FFF",
                FontSizePct = 120,
                Alignment = TextAlignment.Center,
                FontFamily = "Helvetica"
            };
            // Short ID text, used only in the two small-screen layouts, where it is placed over
            // the right-hand black box.
            var templateShortIdComponent = new TextTemplateComponent()
            {
                Text = "{{SHORT_ID}}",
                Color = "#FFF",
                FontSizePct = 120,
                Alignment = TextAlignment.Center,
                FontFamily = "Helvetica"
            };
            // Full ID in white, used only by LargeScreen at the lower left.
            var templateIdComponent = new TextTemplateComponent()
            {
                Text = "{{ID}}",
                Color = "#FFF",
                FontSizePct = 120,
                Alignment = TextAlignment.Center,
                FontFamily = "Helvetica"
            };


            // Black ID text at 60 percent size, which is 19.8 points on a 1200-pixel canvas; it
            // sits on the two green stripe layouts.
            var templateIdCompCA = new TextTemplateComponent()
            {
                Text = "{{ID}}",
                Color = "#000",
                FontSizePct = 60,
                Alignment = TextAlignment.Center,
                FontFamily = "Helvetica"
            };
            // White version of the ID text above, so that it reads on the black holiday stripes.
            var templateIdCompCAW = new TextTemplateComponent()
            {
                Text = "{{ID}}",
                Color = "#FFF",
                FontSizePct = 60,
                Alignment = TextAlignment.Center,
                FontFamily = "Helvetica"
            };

            var templateIdCompBalloonBash = new TextTemplateComponent()
            {
                Text = "{{SHORT_ID}}",
                Color = "#000",
                FontSizePct = 120,
                Alignment = TextAlignment.Center,
                FontFamily = "Helvetica"
            };

            var templatePartytimeComponent = new TextTemplateComponent()
            {
                Alignment = TextAlignment.Left,
                FontSizePct = 290,
                HeightPct = 60,
                Text = "Hello",
                Color = "#393",
            };
            // Warning text at FontSizePct 200 and Opacity 65, reused for two layers in each screen
            // layout. Because it is one object, both entries share one Index, the later of the
            // two.
            var templateDNPComponent = new TextTemplateComponent()
            {
                Text = "DO NOT PHOTOGRAPH",
                Color = "#FFF",
                FontSizePct = 200,
                FontFamily = "Impact",
                Opacity = 65,
            };

            var templateMonsterBash = new PhotoTemplateComponent(new PhotoLookup(PhotoLookupType.Template, 0))
            {
                Opacity = 15
            };

            // Full-canvas frame images for the two frame layouts below, each added after the main
            // photo so that it covers it.
            var templateMonsterBashTopCA = new PhotoTemplateComponent(new PhotoLookup(PhotoLookupType.Template, 1));
            var templateMonsterBashTopUS = new PhotoTemplateComponent(new PhotoLookup(PhotoLookupType.Template, 5));
            var templateCanadaDayTop = new PhotoTemplateComponent(new PhotoLookup(PhotoLookupType.Template, 3));
            var templateCanadaDayBottom = new PhotoTemplateComponent(new PhotoLookup(PhotoLookupType.Template, 4));
            // Two images placed side by side inside the black holiday stripes.
            var templateHoliday3Photo = new PhotoTemplateComponent(new PhotoLookup(PhotoLookupType.Template, 7));
            var templateHolidayNight = new PhotoTemplateComponent(new PhotoLookup(PhotoLookupType.Template, 6));
            // Frame overlays for the three AH layouts, which use an 1800 by 1200 canvas.
            var templateDoorDecorationBottomOnly = new PhotoTemplateComponent(new PhotoLookup(PhotoLookupType.Template, 10));
            var templateDoorDecorationTopOnly = new PhotoTemplateComponent(new PhotoLookup(PhotoLookupType.Template, 9));
            var templateDoorDecorationFull = new PhotoTemplateComponent(new PhotoLookup(PhotoLookupType.Template, 8));


            // A new list is built on each call and set as TemplatePhotos on whichever template is
            // returned.
            var photos = new List<Photo>()
            {
                new Photo(){ URL = "https://cdn.example/4c15e768-62de-413e-a99b-a9bf2f69393a/p/6036046c-a44e-46a4-b6b7-164a330bf2b1/home-logo/overlay.png", DateCreated= DateTime.Now},
                new Photo(){ URL = "https://images.example/4c15e768-62de-413e-a99b-a9bf2f69393a/image/1087d35d-bf07-449d-a3f5-4eca427c1a00/2023%20Monster%20Bash%20Photo%20Frame%20V2.png", DateCreated = DateTime.UtcNow},
                new Photo(){ URL = "https://images.example/4c15e768-62de-413e-a99b-a9bf2f69393a/image/429797a7-e865-4496-bb2e-cee2193446ac/holiday-nightmares.png", DateCreated = DateTime.UtcNow},
                new Photo(){ URL = "https://images.example/4c15e768-62de-413e-a99b-a9bf2f69393a/image/da995e51-dff1-4cf5-b885-45f6c6c8dea8/2021holidayphotoframe4x6.png", DateCreated = DateTime.UtcNow},
                new Photo(){ URL = "https://images.example/4c15e768-62de-413e-a99b-a9bf2f69393a/image/a2be06c5-c897-44b9-b14c-c79d692e9173/2021holidayphotoframe_v2.png"},
                new Photo(){ URL = "https://images.example/4c15e768-62de-413e-a99b-a9bf2f69393a/image/a8db9aa5-4a45-495c-80b3-95edf2f82b69/bash_top.png", DateCreated = DateTime.UtcNow},
                new Photo(){ URL = "https://images.example/4c15e768-62de-413e-a99b-a9bf2f69393a/image/8adff710-faa9-498c-9b1e-b3c13dbd6fb8/hol-night.png", DateCreated = DateTime.UtcNow},
                new Photo(){ URL = "https://images.example/4c15e768-62de-413e-a99b-a9bf2f69393a/image/0a98e5d8-4829-41d5-be9c-e963c6814b85/noe-red.png", DateCreated = DateTime.UtcNow},
                new Photo(){ URL = "https://images.example/4c15e768-62de-413e-a99b-a9bf2f69393a/image/e7d228ea-0fb0-4bcd-b704-0f5c0f152b83/full%20border%202023%20part%20III.png", DateCreated = DateTime.UtcNow},
                new Photo(){ URL = "https://images.example/4c15e768-62de-413e-a99b-a9bf2f69393a/image/a261ad36-a656-4c0a-9b46-15f37f8dbcbe/2024-photo-frame-top-only.png", DateCreated = DateTime.UtcNow},
                new Photo(){ URL = "https://images.example/4c15e768-62de-413e-a99b-a9bf2f69393a/image/480a5a24-36fb-4654-8ba2-6055efd0c877/2024-photo-frame-bottom-only.png", DateCreated = DateTime.UtcNow},
                new Photo(){ URL = "https://images.example/4c15e768-62de-413e-a99b-a9bf2f69393a/image/aaa12e8c-78d1-490b-8680-50ae1894d8eb/transparent%20logo(1).png", DateCreated = DateTime.UtcNow},
            };
            switch (tType)
            {
                case GenTemplateType.TopStripe:
                    {
                        // On 1200 by 800 pixels, one percent is 12 pixels across and 8 down.
                        var template = new PhotoTemplate(1200, 800)
                        {
                            Name = name,
                            FileNamePattern = pattern,
                            TemplatePhotos = photos,
                            TemplateType = TemplateType.Print
                        };
                        template.Canvas.AddLayer(templateMainPhotoComponent, TemplateComponentPosition.FullCanvas);

                        // Green band from 5 to 20 percent down, which is pixels 40 to 160 across
                        // the full 1200 width, partly see-through at Opacity 85.
                        template.Canvas.AddLayer(templateGreenColorComponent, new TemplateComponentPosition(new Coord(0, 5), new Coord(100, 20)));

                        // The box 10..40 by 6..21 percent gives left 120, top 48 and 360 by 120
                        // pixels, so the logo reaches 8 pixels below the band.
                        template.Canvas.AddLayer(templateLogo, new TemplateComponentPosition(new Coord(10, 6), new Coord(40, 21)));

                        // Both corners share Y 7.75, so this text box has zero height. It starts
                        // at left 780 and top 62, and is 300 wide.
                        template.Canvas.AddLayer(templateDateComponent,
                            new TemplateComponentPosition(new Coord(65, 7.75), new Coord(90, 7.75)));
                        // ID box at left 816, top 114 and width 264, again with zero height.
                        template.Canvas.AddLayer(templateIdCompCA,
                            new TemplateComponentPosition(new Coord(68,14.25), new Coord(90, 14.25)));
                        return template;
                    }
                case GenTemplateType.BottomStripe:
                    {
                        var template = new PhotoTemplate(1200, 800)
                        {
                            Name = name,
                            FileNamePattern = pattern,
                            TemplatePhotos = photos,
                            TemplateType = TemplateType.Print
                        };
                        template.Canvas.AddLayer(templateMainPhotoComponent, TemplateComponentPosition.FullCanvas);

                        // The same stripe moved down: 80 to 95 percent gives pixels 640 to 760.
                        template.Canvas.AddLayer(templateGreenColorComponent, new TemplateComponentPosition(new Coord(0, 80), new Coord(100, 95)));

                        // Logo at 81..96 percent has top 648 and height 120, so it runs 8 pixels
                        // past the band's bottom at 760.
                        template.Canvas.AddLayer(templateLogo, new TemplateComponentPosition(new Coord(10, 81), new Coord(40, 96)));

                        // Date top is 83.5 percent, which is 668 pixels; the ID below it is at 90
                        // percent, 720 pixels.
                        template.Canvas.AddLayer(templateDateComponent,
                            new TemplateComponentPosition(new Coord(65, 83.5), new Coord(90, 83.5)));
                        template.Canvas.AddLayer(templateIdCompCA,
                            new TemplateComponentPosition(new Coord(68, 90), new Coord(90, 90)));
                        return template;
                    }
                case GenTemplateType.NoStripe:
                    {
                        var template = new PhotoTemplate(1200, 800)
                        {
                            Name = name,
                            FileNamePattern = pattern,
                            TemplatePhotos = photos,
                            TemplateType = TemplateType.Print
                        };
                        // Only the photo layer, so the output is the photo stretched to 1200 by
                        // 800.
                        template.Canvas.AddLayer(templateMainPhotoComponent, TemplateComponentPosition.FullCanvas);
                        return template;
                    }
                case GenTemplateType.SmallScreen:
                    {
                        // On a 600 by 400 canvas, one percent is 6 pixels across and 4 down, and
                        // fonts scale by 0.5.
                        var template = new PhotoTemplate(600, 400)
                        {
                            Name = name,
                            FileNamePattern = pattern,
                            TemplatePhotos = photos,
                            TemplateType = TemplateType.SmallScreen
                        };
                        template.Canvas.AddLayer(templateMainPhotoComponent, TemplateComponentPosition.FullCanvas);

                        // Top band from 5 to 20 percent, which is pixels 20 to 80.
                        template.Canvas.AddLayer(templateGreenColorComponent, 
                            new TemplateComponentPosition(new Coord(0, 5), new Coord(100, 20)));

                        // The same green object is added again for the bottom band, pixels 320 to
                        // 380. AddLayer sets its Index to 2 for both entries, and draw order stays
                        // the same because the two adds are next to each other.
                        template.Canvas.AddLayer(templateGreenColorComponent, 
                            new TemplateComponentPosition(new Coord(0, 80), new Coord(100, 95)));


                        // Black box 7..30 by 82..94 percent gives left 42, top 328 and 138 by 48
                        // pixels, behind the time text.
                        template.Canvas.AddLayer(templateDarkPureColorComponent,
                            new TemplateComponentPosition(new Coord(7, 82), new Coord(30, 94)));
                        // Second box at 79..94 percent across gives left 474 and width 90, on the
                        // same rows, behind the short ID.
                        template.Canvas.AddLayer(templateDarkPureColorComponent,
                            new TemplateComponentPosition(new Coord(79, 82), new Coord(94, 94)));


                        // Logo box 7..37 by 6..21 gives left 42, top 24 and 180 by 60 pixels.
                        template.Canvas.AddLayer(templateLogo, new TemplateComponentPosition(new Coord(7, 6), new Coord(37, 21)));
                        // The date starts 420 pixels across and 36 down, and its 180-pixel width
                        // reaches the right edge.
                        template.Canvas.AddLayer(templateDateComponent,
                            new TemplateComponentPosition(new Coord(70, 9), new Coord(100, 9)));

                        // X runs from 3 to 103, so the box is 600 pixels wide from left 18 and
                        // ends 18 pixels past the canvas edge. Its top is at 100 pixels and its
                        // font is 33 points.
                        template.Canvas.AddLayer(templateDNPComponent, new TemplateComponentPosition(new Coord(3, 25), new Coord(103, 25)));
                        // The second copy starts 180 pixels across, is 420 wide, and sits 260
                        // down.
                        template.Canvas.AddLayer(templateDNPComponent, new TemplateComponentPosition(new Coord(30, 65), new Coord(100, 65)));

                        // Short ID at left 480, top 336 and width 120, starting inside the right
                        // black box, which spans 474 to 564 across and 328 to 376 down.
                        template.Canvas.AddLayer(templateShortIdComponent,
                            new TemplateComponentPosition(new Coord(80, 84), new Coord(100, 84)));
                        // Time at left 48, top 336 and width 132, so it ends exactly at 180, the
                        // right edge of the left black box.
                        template.Canvas.AddLayer(templateTimeComponent,
                            new TemplateComponentPosition(new Coord(8, 84), new Coord(30, 84)));
                        return template;
                    }
                case GenTemplateType.LargeScreen:
                    {
                        var template = new PhotoTemplate(1200, 800)
                        {
                            Name = name,
                            FileNamePattern = pattern,
                            TemplatePhotos = photos,
                            TemplateType = TemplateType.LargeScreen
                        };

                        // This layout has no bands or logo: only the photo, two warnings and the
                        // ID.
                        template.Canvas.AddLayer(templateMainPhotoComponent, TemplateComponentPosition.FullCanvas);

                        // Warning across the top at left 36 and top 40, 1200 wide, so it ends 36
                        // pixels past the right edge; at FontSizePct 200 it is 66 points.
                        template.Canvas.AddLayer(templateDNPComponent, new TemplateComponentPosition(new Coord(3, 5), new Coord(103, 5)));

                        // This box has height. 85..105 percent gives top 680 and height 160,
                        // ending at 840, and 36..105 gives left 432 and width 828, ending at 1260;
                        // both run past the 1200 by 800 canvas.
                        template.Canvas.AddLayer(templateDNPComponent, new TemplateComponentPosition(new Coord(36, 85), new Coord(105, 105)));

                        // ID at left 0, top 736 and width 360, with zero height.
                        template.Canvas.AddLayer(templateIdComponent, new TemplateComponentPosition(new Coord(0, 92), new Coord(30, 92)));
                        return template;
                    }
                case GenTemplateType.HolidayTopStripe:
                    {
                        var template = new PhotoTemplate(1200, 800)
                        {
                            Name = name,
                            FileNamePattern = pattern,
                            TemplatePhotos = photos,
                            TemplateType = TemplateType.Print
                        };
                        template.Canvas.AddLayer(templateMainPhotoComponent, TemplateComponentPosition.FullCanvas);

                        // Opaque black band in the top stripe slot, pixels 40 to 160.
                        template.Canvas.AddLayer(templateBlackColorComponent, new TemplateComponentPosition(new Coord(0, 5), new Coord(100, 20)));

                        // Image box 5..29 by 8..16 gives left 60, top 64 and 288 by 64 pixels; the
                        // bitmap stretches the image to this box.
                        template.Canvas.AddLayer(templateHoliday3Photo, new TemplateComponentPosition(new Coord(5, 8), new Coord(29, 16)));

                        // The second image sits beside the first at left 420, with the same size
                        // and row.
                        template.Canvas.AddLayer(templateHolidayNight, new TemplateComponentPosition(new Coord(35, 8), new Coord(59, 16)));

                        template.Canvas.AddLayer(templateDateComponent,
                            new TemplateComponentPosition(new Coord(65, 7.75), new Coord(90, 7.75)));
                        // White ID over the black band, at the same place as the black ID in the
                        // green top stripe.
                        template.Canvas.AddLayer(templateIdCompCAW,
                            new TemplateComponentPosition(new Coord(68, 14.25), new Coord(90, 14.25)));
                        return template;
                    }
                case GenTemplateType.HolidayBottomStripe:
                    {
                        var template = new PhotoTemplate(1200, 800)
                        {
                            Name = name,
                            FileNamePattern = pattern,
                            TemplatePhotos = photos,
                            TemplateType = TemplateType.Print
                        };
                        template.Canvas.AddLayer(templateMainPhotoComponent, TemplateComponentPosition.FullCanvas);

                        // The band moves to pixels 640 to 760.
                        template.Canvas.AddLayer(templateBlackColorComponent, new TemplateComponentPosition(new Coord(0, 80), new Coord(100, 95)));

                        // Image boxes with top 664 and height 64, ending at 728, inside the band.
                        template.Canvas.AddLayer(templateHoliday3Photo, new TemplateComponentPosition(new Coord(5, 83), new Coord(29, 91)));

                        template.Canvas.AddLayer(templateHolidayNight, new TemplateComponentPosition(new Coord(35, 83), new Coord(59, 91)));

                        template.Canvas.AddLayer(templateDateComponent,
                            new TemplateComponentPosition(new Coord(65, 83.5), new Coord(90, 83.5)));
                        template.Canvas.AddLayer(templateIdCompCAW,
                            new TemplateComponentPosition(new Coord(68, 90), new Coord(90, 90)));
                        return template;
                    }
                case GenTemplateType.MonsterBashBottom:
                    {
                        var template = new PhotoTemplate(1200, 800)
                        {
                            Name = name,
                            FileNamePattern = pattern,
                            TemplatePhotos = photos,
                            TemplateType = TemplateType.Print
                        };
                        template.Canvas.AddLayer(templateMainPhotoComponent, TemplateComponentPosition.FullCanvas);

                        // Frame image over the whole canvas, drawn after the photo so it covers
                        // it.
                        template.Canvas.AddLayer(templateMonsterBashTopCA, TemplateComponentPosition.FullCanvas);



                        return template;
                    }
                case GenTemplateType.MonsterBashTop:
                    {
                        var template = new PhotoTemplate(1200, 800)
                        {
                            Name = name,
                            FileNamePattern = pattern,
                            TemplatePhotos = photos,
                            TemplateType = TemplateType.Print
                        };
                        template.Canvas.AddLayer(templateMainPhotoComponent, TemplateComponentPosition.FullCanvas);

                        // Another full-canvas frame, also drawn over the photo.
                        template.Canvas.AddLayer(templateMonsterBashTopUS, TemplateComponentPosition.FullCanvas);



                        return template;
                    }
                case GenTemplateType.AHBottomOnly:
                    {
                        // The 1800 by 1200 canvas makes one percent 18 pixels across and 12 down,
                        // and the photo and frame are both stretched to it.
                        var template = new PhotoTemplate(1800, 1200)
                        {
                            Name = name,
                            FileNamePattern = pattern,
                            TemplatePhotos = photos,
                            TemplateType = TemplateType.Print
                        };
                        template.Canvas.AddLayer(templateMainPhotoComponent, TemplateComponentPosition.FullCanvas);

                        // Each AH layout is the photo plus one full-canvas overlay drawn on top.
                        template.Canvas.AddLayer(templateDoorDecorationBottomOnly, TemplateComponentPosition.FullCanvas);



                        return template;
                    }
                case GenTemplateType.AHTopOnly:
                    {
                        var template = new PhotoTemplate(1800, 1200)
                        {
                            Name = name,
                            FileNamePattern = pattern,
                            TemplatePhotos = photos,
                            TemplateType = TemplateType.Print
                        };
                        template.Canvas.AddLayer(templateMainPhotoComponent, TemplateComponentPosition.FullCanvas);

                        template.Canvas.AddLayer(templateDoorDecorationTopOnly, TemplateComponentPosition.FullCanvas);



                        return template;
                    }
                case GenTemplateType.AHFull:
                    {
                        var template = new PhotoTemplate(1800, 1200)
                        {
                            Name = name,
                            FileNamePattern = pattern,
                            TemplatePhotos = photos,
                            TemplateType = TemplateType.Print
                        };
                        template.Canvas.AddLayer(templateMainPhotoComponent, TemplateComponentPosition.FullCanvas);

                        template.Canvas.AddLayer(templateDoorDecorationFull, TemplateComponentPosition.FullCanvas);
                        return template;
                    }
                case GenTemplateType.AHSmallScreen:
                    {
                        // The pixel layout matches SmallScreen, with different bands and a
                        // different logo.
                        var template = new PhotoTemplate(600, 400)
                        {
                            Name = name,
                            FileNamePattern = pattern,
                            TemplatePhotos = photos,
                            TemplateType = TemplateType.SmallScreen
                        };
                        template.Canvas.AddLayer(templateMainPhotoComponent, TemplateComponentPosition.FullCanvas);

                        // Here the two bands are separate objects, so their Indexes stay 1 and 2.
                        // The top band at Opacity 80 lets more of the photo through than the red
                        // band at 92.5.
                        template.Canvas.AddLayer(templateDarkColorComponent,
                            new TemplateComponentPosition(new Coord(0, 5), new Coord(100, 20)));

                        template.Canvas.AddLayer(templateRedColorComponent,
                            new TemplateComponentPosition(new Coord(0, 80), new Coord(100, 95)));


                        template.Canvas.AddLayer(templateDarkPureColorComponent,
                            new TemplateComponentPosition(new Coord(7, 82), new Coord(30, 94)));
                        template.Canvas.AddLayer(templateDarkPureColorComponent,
                            new TemplateComponentPosition(new Coord(79, 82), new Coord(94, 94)));


                        // The logo from lookup 11 goes in the same box as before: 42 by 24, 180 by
                        // 60 pixels.
                        template.Canvas.AddLayer(templateInspireLogo, new TemplateComponentPosition(new Coord(7, 6), new Coord(37, 21)));
                        template.Canvas.AddLayer(templateDateComponent,
                            new TemplateComponentPosition(new Coord(70, 9), new Coord(100, 9)));

                        template.Canvas.AddLayer(templateDNPComponent, new TemplateComponentPosition(new Coord(3, 25), new Coord(103, 25)));
                        template.Canvas.AddLayer(templateDNPComponent, new TemplateComponentPosition(new Coord(30, 65), new Coord(100, 65)));

                        template.Canvas.AddLayer(templateShortIdComponent,
                            new TemplateComponentPosition(new Coord(80, 84), new Coord(100, 84)));
                        template.Canvas.AddLayer(templateTimeComponent,
                            new TemplateComponentPosition(new Coord(8, 84), new Coord(30, 84)));
                        return template;
                    }

                // Any other GenTemplateType value throws.
                default:
                    throw new NotImplementedException("Specify a template");
            }
        }
    }
}
