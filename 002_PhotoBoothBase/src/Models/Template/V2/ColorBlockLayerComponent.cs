/*
 * Fills the layer's pixel rectangle with a single colour, rotated about its centre by the layer
 * angle.
 */
using System.Drawing;

namespace PhotoBooth.Base.Models.Template.V2
{
    //A block of a single color, e.g. a plain background
    public class ColorBlockLayerComponent : LayerComponent
    {
        public string Color { get; set; } = "#000000";
        public override LayerType LayerType => LayerType.ColorBlock;

        public override void Render(Graphics graphics, FileTemplate template, LayerPosition position)
        {
            // Opacity is normalised to 0–1, then scaled back to percent for GetColor. Both 0.5 and
            // 50 give alpha 127, and 100 keeps the colour's own alpha.
            Color color = GetColor(Color, GetOpacity() * 100);
            Rectangle rect = GetRectangle(position, template);
            Brush brush = GetBrush(color);
            DrawAngledRectangle(graphics, rect, brush, position.Angle);
            graphics.Flush();
        }
    }
}
