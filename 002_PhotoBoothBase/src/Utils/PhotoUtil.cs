/*
 * Image helpers built on System.Drawing. GetBaseImage turns a print size into a blank bitmap whose
 * size is the print size times the DPI. GenerateImage fits a base image to a product's pixel size
 * through GetResizedImage and then copies the result onto a new bitmap of that size. ResizeImage
 * scales an image with high-quality settings, and GetFinalZoom reads the zoom option. The private
 * DrawText and StackImages render text onto a bitmap sized to fit it and overlay two image files.
 */
using System.Linq;
using System.Collections.Generic;

using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using PhotoBooth.Base.Photos;

namespace PhotoBooth.Base.Utils
{
    public partial class PhotoUtil
    {
        #region Font
        /// <summary>
        /// Measures the text on a throwaway 1×1 bitmap first, because measuring needs a Graphics
        /// object, then draws onto a bitmap of exactly the measured size. The caller owns the
        /// returned image and must dispose it.
        /// </summary>
        private Image DrawText(String text, Font font, Color textColor, Color backColor)
        {
            //first, create a dummy bitmap just to get a graphics object
            Image img = new Bitmap(1, 1);
            Graphics drawing = Graphics.FromImage(img);

            //measure the string to see how big the image needs to be
            SizeF textSize = drawing.MeasureString(text, font);

            //free up the dummy image and old graphics object
            img.Dispose();
            drawing.Dispose();

            //create a new image of the right size
            img = new Bitmap((int)textSize.Width, (int)textSize.Height);

            drawing = Graphics.FromImage(img);

            //paint the background
            drawing.Clear(backColor);

            //create a brush for the text
            Brush textBrush = new SolidBrush(textColor);

            // The text is drawn at the top-left corner over the cleared background.
            drawing.DrawString(text, font, textBrush, 0, 0);

            drawing.Save();

            textBrush.Dispose();
            drawing.Dispose();

            return img;
        }
        #endregion

        #region StackImages
        private void StackImages()
        {
            // The fixed file names resolve against the current working directory, and the output
            // takes image1's size.
            using (Image image1 = Image.FromFile("bitmap1.png"))
            using (Image image2 = Image.FromFile("bitmap2.png"))
            using (var outputImage = new Bitmap(image1.Width, image1.Height))
            {
                using (Graphics canvas = Graphics.FromImage(outputImage))
                {
                    canvas.DrawImage(image1, new Point(0, 0));
                    // image2 is drawn last at the same origin, so its opaque pixels cover image1
                    // and its transparent ones let image1 show through.
                    canvas.DrawImage(image2, new Point(0, 0));
                }

                outputImage.Save("output.png", ImageFormat.Png);
            }
        }
        #endregion
        #region static Generate Image
        public static Image GetBaseImage(PrintSize size)
        {

            // Pixels are size times DPI, so a 4 by 6 print at 300 DPI gives 1200 by 1800.
            double pwidth = size.Width * size.ResolutionDPI;
            double pheight = size.Height * size.ResolutionDPI;
            return GetBaseImage(pwidth, pheight);
        }
        public static Image GetBaseImage(double width, double height)
        {
            // The int casts truncate fractions, so 1200.9 becomes 1200.
            return new Bitmap((int)width, (int)height);
        }
        public static Bitmap GenerateImage(Image baseImage, int productWidth, int productHeight, List<PhotoOption> options)
        {
            var productRatio = Math.Round((double)productWidth / (double)productHeight, 3);
            var imageRatio = Math.Round((double)baseImage.Width / (double)baseImage.Height, 3);
            // GetFinalWidth and GetFinalHeight return the product size unchanged, so the resized
            // image matches the product exactly.
            var finalWidth = GetFinalWidth(productWidth, baseImage, imageRatio, options);
            var finalHeight = GetFinalHeight(productHeight, baseImage, imageRatio, options);
            var resized = GetResizedImage(baseImage, finalWidth, finalHeight, options);

            // The new bitmap is sized to the product, and the resized image is drawn at its
            // top-left corner.
            var newImage = new Bitmap(productWidth, productHeight);

            using (Graphics canvas = Graphics.FromImage(newImage))
            {

                canvas.DrawImage(resized, new PointF(0, 0));
            }
            return newImage;


        }
        public static int GetFinalWidth(int maxWidth, System.Drawing.Image baseImage, double imageRatio, List<PhotoOption> options)
        {
            return (int)maxWidth;
        }
        public static int GetFinalHeight(int maxHeight, System.Drawing.Image baseImage, double imageRatio, List<PhotoOption> options)
        {
            return (int)maxHeight;
        }
        public static double GetFinalZoom(List<PhotoOption> options)
        {
            // Only the first Zoom option counts; with none the zoom is 1.0.
            if (options.Any(o => o.Type == PhotoOptionType.Zoom))
                return options.First(o => o.Type == PhotoOptionType.Zoom).ToDouble();
            else
                return 1.0;
        }
        /// <summary>
        /// Resize the image to the specified width and height.
        /// </summary>
        /// <param name="image">The image to resize.</param>
        /// <param name="width">The width to resize to.</param>
        /// <param name="height">The height to resize to.</param>
        /// <returns>The resized image.</returns>
        public static Bitmap ResizeImage(Image image, int width, int height)
        {
            var destRect = new Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);

            // The result keeps the source's DPI metadata rather than the bitmap default.
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destImage))
            {
                // SourceCopy writes source pixels over the destination instead of blending them
                // with it.
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new ImageAttributes())
                {
                    // TileFlipXY mirrors the image at its edges, so bicubic sampling near the
                    // border uses real pixels rather than a transparent surround and no faint halo
                    // appears.
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    // The whole source rectangle is stretched into destRect, so proportions change
                    // whenever width and height differ from the source's ratio.
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }
        #endregion
    }
}
