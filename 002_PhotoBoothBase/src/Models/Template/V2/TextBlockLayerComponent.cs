/*
 * Draws Text, after template.GetText processes it, inside the layer rectangle. It uses the given
 * colour, opacity, font family and size, and alignment, and rotates about the rectangle's centre
 * by the layer angle.
 */
using System.Drawing;
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using PhotoBooth.Base.Utils;

namespace PhotoBooth.Base.Models.Template.V2
{
    //A text string to display
    public class TextBlockLayerComponent : LayerComponent
    {
        public TextAlignment Alignment { get; set; }
        public string FontFamily { get; set; } = "Arial";
        public string Color { get; set; } = "#000000";
        /// <summary>
        /// Null lets GetFont use its default of 5, which is 30 points on a 1200 px wide template.
        /// </summary>
        public double? FontSize { get; set; }
        public string Text { get; set; }
        public override LayerType LayerType => LayerType.TextBlock;

        public override void Render(Graphics graphics, FileTemplate template, LayerPosition position)
        {
            // Same opacity handling as the colour block: 0.5 or 50 gives alpha 127.
            Color color = GetColor(Color, GetOpacity() * 100);
            Rectangle rect = GetRectangle(position, template);
            Brush brush = GetBrush(color);
            Font font = GetFont(FontFamily, FontSize, template);
            string text = template.GetText(Text);
            StringFormat stringFormat = null;

            // Center centres the text both across and down the rectangle. Right uses Far for both,
            // putting the text at the bottom-right. Any other alignment leaves the format null for
            // default top-left layout.
            switch (Alignment)
            {
                case TextAlignment.Center:
                    stringFormat = new StringFormat
                    {
                        LineAlignment = StringAlignment.Center,
                        Alignment = StringAlignment.Center
                    };
                    break;
                case TextAlignment.Right:
                    stringFormat = new StringFormat
                    {
                        LineAlignment = StringAlignment.Far, 
                        Alignment = StringAlignment.Far
                    };
                    break;
                default:
                    break;
            }
            
            DrawAngledString(graphics, rect, text, font, brush, stringFormat, position.Angle);
            graphics.Flush();
        }
    }
}
