/*
 * Draws a photo chosen by a PhotoLookup into a layer's box, either onto a GDI+ surface or as an
 * HTML div with a background image. Both paths get the photo from TemplateInfo.GetCurrentPhoto
 * with the master template and the lookup. The bitmap path loads the photo's bytes, and the HTML
 * path uses its URL. Opacity other than 100 reaches the bitmap through a colour matrix on alpha,
 * and reaches the HTML as CSS opacity.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace PhotoBooth.Base.Models.Template
{
    public class PhotoTemplateComponent : TemplateComponent
    {
        public override TemplateComponentType ComponentType
        {
            get { return TemplateComponentType.Photo; }
        }
                     
        /// <summary>
        /// This default lookup is kept by the parameterless and index-only constructors; the other
        /// two constructors replace it.
        /// </summary>
        public PhotoLookup Lookup = new PhotoLookup(PhotoLookupType.Template , -1);

        public PhotoTemplateComponent() : base(0)
        {
        }

        public PhotoTemplateComponent(int index) : base(index)
        {
        }

        public PhotoTemplateComponent(PhotoLookup lookup, int index) : base(index)
        {
            Lookup = lookup;
        }

        public PhotoTemplateComponent(PhotoLookup lookup) : base(0)
        {
            Lookup = lookup;
        }

        public override void Render(Graphics graphics, TemplateComponentPosition position, PhotoTemplate masterTemplate, TemplateInfo info)
        {
            var canvas = masterTemplate.Canvas;
            var currentPhoto = info.GetCurrentPhoto(masterTemplate, Lookup);
            var imgBytes = currentPhoto.GetBytes();
            // The stream stays open while the image is drawn, as GDI+ reads from it.
            using (var ms = new MemoryStream(imgBytes))
            using (var photo = Image.FromStream(ms))
            {
                var box = GetRectangle(position, canvas);
                // Only exactly 100 takes the plain draw. Any other value, including 1 or a
                // fraction below 1, goes through the matrix with GetOpacity's result.
                if (Opacity != 100)
                {
                    // A new ColorMatrix is the identity, so only the alpha scale set below changes
                    // the pixels.
                    ColorMatrix colorMatrix = new ColorMatrix();
                    // Matrix33 scales each pixel's alpha. For example, Opacity 15 or 0.15 gives 0.15.
                    colorMatrix.Matrix33 = (float)GetOpacity();

                    using (ImageAttributes imageAttributes = new ImageAttributes())
                    {
                        imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                        graphics.DrawImage(photo, 
                            box, 
                            0, 0, photo.Width, photo.Height, GraphicsUnit.Pixel, 
                            imageAttributes);
                    }
                }
                else
                {
                    // The photo is stretched to fill the box, so it takes the box's proportions.
                    // The HTML uses background-size:contain instead, which keeps the photo's own
                    // proportions.
                    graphics.DrawImage(photo, box);
                }
            }
            graphics.Flush();
        }

        public override string RenderHTML(TemplateComponentPosition position, PhotoTemplate masterTemplate, TemplateInfo info)
        {
            var canvas = masterTemplate.Canvas;
            var photo = info.GetCurrentPhoto(masterTemplate, Lookup);
            var sb = new StringBuilder();
            // A null photo leaves url() empty here.
            sb.AppendFormat("<div style='width:{0}%;height:{1}%;opacity:{2};position:absolute;left:{3}%;top:{4}%;background-image:url({5});background-repeat:no-repeat;background-size:contain;'>", 
                GetWidthPct(position), 
                GetHeightPct(position), 
                GetOpacity(), 
                GetLeftPct(position), 
                GetTopPct(position), 
                photo?.URL);
            sb.AppendLine("</div>");
            return sb.ToString();
        }
    }
}
