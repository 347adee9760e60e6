/*
 * Turns the component's URL text, after token replacement, into a QR code. It draws the code
 * either onto a GDI+ canvas or as an absolutely positioned HTML div with a PNG data URI
 * background. Both paths build a new code through GetQRCode, render it at 20 pixels per module and
 * dispose the code and image when done.
 */
using PhotoBooth.Base.Utils;
using QRCoder;
using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace PhotoBooth.Base.Models.Template
{
    public class QRCodeComponent : TemplateComponent
    {
        public override TemplateComponentType ComponentType => TemplateComponentType.QRCode;

        public string URL { get; set; }

        public QRCodeComponent() : base(0) { }

        public QRCodeComponent(int index) : base(index) { }

        public override void Render(Graphics graphics, TemplateComponentPosition position, PhotoTemplate masterTemplate, TemplateInfo info)
        {
            var canvas = masterTemplate.Canvas;
            // Computes the target area from the component position relative to the master
            // template's canvas.
            var rect = GetRectangle(position, canvas);
            using (var code = GetQRCode(masterTemplate, info))
            using (var bitmap = code.GetGraphic(20))
            {
                // DrawImage scales the bitmap to fill the rectangle, so a non-square rectangle
                // stretches the code.
                graphics.DrawImage(bitmap, rect);
            }
            graphics.Flush();
        }

        public override string RenderHTML(TemplateComponentPosition position, PhotoTemplate masterTemplate, TemplateInfo info)
        {
            StringBuilder sb = new StringBuilder();
            string b64;
            using (var code = GetQRCode(masterTemplate, info))
            using (var img = code.GetGraphic(20))
            using (MemoryStream ms = new MemoryStream())
            {
                // Convert Image to byte[]
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                b64 = System.Convert.ToBase64String(ms.ToArray());
            }
            // Argument {0} is the base64 text and {1} is "png", giving
            // "data:image/png;base64,...".
            string imageurl = String.Format("data:image/{1};base64,{0}", b64, "png");

            // Position and size are percentages of the container. background-size:contain keeps
            // the square code undistorted inside the box.
            sb.AppendFormat("<div style='width:{0}%;height:{1}%;opacity:{2};position:absolute;left:{3}%;top:{4}%;background-image:url({5});background-repeat:no-repeat;background-size:contain;'>", GetWidthPct(position), GetHeightPct(position), GetOpacity(), GetLeftPct(position), GetTopPct(position), imageurl);
            sb.AppendLine("</div>");
            return sb.ToString();
        }

        protected QRCoder.QRCode GetQRCode(PhotoTemplate masterTemplate, TemplateInfo info)
        {
            // Tokens in URL are replaced before encoding, so the QR content can vary per photo.
            string code = GetText(masterTemplate, info);
            // The code owns its data and disposes it with itself.
            using (var qrGenerator = new QRCodeGenerator())
            {
                // Error-correction level Q lets a reader recover the data with roughly a quarter
                // of the code damaged.
                var qrCodeData = qrGenerator.CreateQrCode(code, QRCodeGenerator.ECCLevel.Q);
                var qrCode = new QRCoder.QRCode(qrCodeData);
                return qrCode;
            }
        }

        protected string GetText(PhotoTemplate masterTemplate, TemplateInfo info)
        {
            return BaseUtil.ReplaceTextContent(URL, masterTemplate, info);
        }
    }
}
