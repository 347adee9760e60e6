/*
 * Renders a green-screen layer: the canvas passed to Render is chroma-keyed against the GreenHex
 * colour, then drawn over a mask image loaded from MaskURL. The mask Photo is built once on first
 * use and then reused.
 */
using Kaliko.ImageLibrary;
using Kaliko.ImageLibrary.Filters;
using System.Drawing;
using System.IO;

namespace PhotoBooth.Base.Models.Template.V2
{
    public class GreenScreenLayerComponent : LayerComponent
    {
        private Photo _maskPhoto;

        public string GreenHex { get; set; }

        public string MaskURL { get; set; }

        public Color GreenColor
        {
            get
            {
                return GetColor(GreenHex, 100d);
            }
        }

        public Photo MaskPhoto
        {
            get
            {
                return GetPhoto();
            }
        }

        public override LayerType LayerType => LayerType.GreenScreen;

        /// <summary>
        /// A Photo is created only when MaskURL is non-empty and none is cached yet, so later
        /// changes to MaskURL never replace it; with no URL and no cache this returns null.
        /// </summary>
        private Photo GetPhoto()
        {
            if (!string.IsNullOrEmpty(MaskURL) && _maskPhoto == null)
            {
                _maskPhoto = new Photo
                {
                    URL = MaskURL
                };
            }

            return _maskPhoto;
        }

        public override void Render(Bitmap image, Graphics graphics, FileTemplate template, LayerPosition position)
        {
            Rectangle rect = GetRectangle(position, template);

            // The stream stays open while the mask is drawn, as GDI+ reads from it.
            using (var stream = new MemoryStream(MaskPhoto.GetBytes()))
            using (Image img = Image.FromStream(stream))
            {
                // The filter acts on the whole incoming canvas bitmap, not on the mask.
                var kImage = new KalikoImage(image);
                var filter = new ChromaKeyFilter(GreenColor);
                filter.ApplyChromaKey(kImage);
                using (Bitmap bitmap = kImage.GetAsBitmap())
                {
                    // The mask is drawn first and unrotated so that the keyed bitmap, rotated by
                    // position.Angle, lands on top in the same rectangle.
                    DrawAngledImage(graphics, img, rect, 0.0F);
                    DrawAngledImage(graphics, bitmap, rect, position.Angle);
                }
            }
        }
    }
}
