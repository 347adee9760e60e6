/*
 * Fills one rectangle of a single colour for a template layer, either by painting it onto a GDI+
 * surface or by writing an absolutely placed HTML div. Both paths size the box from the layer
 * position through the base class helpers: pixels of the canvas for the bitmap, and percentages
 * for the HTML.
 */
using System.Drawing;
using System.Text;

namespace PhotoBooth.Base.Models.Template
{
    /// <summary>
    /// A filled rectangle in one colour, drawn into the layer's box. The Opacity property affects
    /// the bitmap and the HTML output alike, read through GetOpacity.
    /// </summary>
    public class ColorTemplateComponent : TemplateComponent
    {
        public override TemplateComponentType ComponentType
        {
            get { return TemplateComponentType.ColorBlock; }
        }

        public string Color { get; set; } = "#000000";

        public ColorTemplateComponent() : base(0)
        {
        }

        public ColorTemplateComponent(int index) : base(index)
        {
        }

        public override void Render(Graphics graphics, TemplateComponentPosition position, PhotoTemplate masterTemplate, TemplateInfo info)
        {
            // GetOpacity() returns a fraction, so times 100 it is the percent GetColor expects.
            // Opacity 100 gives 100, which leaves the parsed colour unchanged.
            var color = GetColor(Color, GetOpacity() * 100);
            var rect = GetRectangle(position, masterTemplate.Canvas);
            var br = GetBrush(color);
            graphics.FillRectangle(br, rect);
            graphics.Flush();
        }

        public override string RenderHTML(TemplateComponentPosition position, PhotoTemplate masterTemplate, TemplateInfo info)
        {
            var sb = new StringBuilder();
            // The HTML writes the Color string as given, while Render turns a string GetColor
            // rejects into black.
            sb.AppendFormat("<div style='width:{0}%;height:{1}%;opacity:{2};position:absolute;left:{3}%;top:{4}%;background-color:{5}'>&nbsp;", 
                GetWidthPct(position), 
                GetHeightPct(position), 
                GetOpacity(),
                GetLeftPct(position), 
                GetTopPct(position), 
                Color);
            sb.AppendLine("</div>");
            return sb.ToString();
        }
    }
}
