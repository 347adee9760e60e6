using QRCoder;
using System.Drawing;

namespace PhotoBooth.Base.Models.Template.V2
{
    //A QR code of a text, such as a link to the photo
    public class QRCodeLayerComponent : LayerComponent
    {
        /// <summary>
        /// Goes through template.GetText before encoding, so it may hold tokens.
        /// </summary>
        public string URL { get; set; }
        public override LayerType LayerType => LayerType.QRCode;

        public override void Render(Graphics graphics, FileTemplate template, LayerPosition position)
        {
            Rectangle rect = GetRectangle(position, template);
            // The code owns its data and disposes it with itself.
            using (var qrGenerator = new QRCodeGenerator())
            using (var code = new QRCode(qrGenerator.CreateQrCode(template.GetText(URL), QRCodeGenerator.ECCLevel.Q)))
            using (var bitmap = code.GetGraphic(20))
            {
                DrawAngledImage(graphics, bitmap, rect, position.Angle);
            }
            graphics.Flush();
        }
    }
}
