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
            var qrCodeData = new QRCodeGenerator().CreateQrCode(template.GetText(URL), QRCodeGenerator.ECCLevel.Q);
            Rectangle rect = GetRectangle(position, template);
            DrawAngledImage(graphics, new QRCode(qrCodeData).GetGraphic(20), rect, position.Angle);
            graphics.Flush();
        }
    }
}
