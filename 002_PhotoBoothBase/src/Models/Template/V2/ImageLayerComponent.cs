/*
 * Draws one photo, chosen by ImageType and Index from the template's static or dynamic images. The
 * photo is scaled into the layer rectangle and rotated about its centre; DrawAngledImage applies
 * opacity.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text.Json.Serialization;

namespace PhotoBooth.Base.Models.Template.V2
{
    //An image to display, either static from the image library or dynamic from the image captures
    public class ImageLayerComponent : LayerComponent
    {
        /// <summary>
        /// This attribute applies only to System.Text.Json, which reads and writes the enum by
        /// name.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public ImageType ImageType { get; set; }
        /// <summary>
        /// Zero-based position in the list that ImageType selects; an index at or past the end
        /// throws "Image not found".
        /// </summary>
        public int Index { get; set; }

        public override LayerType LayerType => LayerType.Image;

        public override void Render(Graphics graphics, FileTemplate template, LayerPosition position)
        {
            Photo photo;

            switch (ImageType)
            {
                case ImageType.Static:
                    if (template.StaticImages.Count <= Index)
                    {
                        throw new Exception("Image not found");
                    }

                    photo = template.StaticImages[Index];
                    break;
                case ImageType.Dynamic:
                // Any ImageType other than Static, including undefined values, reads from
                // DynamicImages.
                default:
                    if (template.DynamicImages.Count <= Index)
                    {
                        throw new Exception("Image not found");
                    }

                    photo = template.DynamicImages[Index];
                    break;
            }

            // The stream stays open while the image is drawn, as GDI+ reads from it.
            using (MemoryStream ms = new MemoryStream(photo.GetBytes()))
            using (Image image = Image.FromStream(ms))
            {
                Rectangle rect = GetRectangle(position, template);
                DrawAngledImage(graphics, image, rect, position.Angle);
            }
            graphics.Flush();
        }
    }
}
