/*
 * Draws one piece of template text into a layer's box, either as GDI+ text on a bitmap or as
 * nested HTML divs. In both outputs the Text string first goes through BaseUtil.ReplaceTextContent
 * with the master template and TemplateInfo. Colour, opacity and the box come from the base class
 * helpers. The bitmap font size scales with canvas width, while the HTML font size is a percent of
 * the page body size.
 */
using PhotoBooth.Base.Models;
using System.Drawing;
using System.Text;

namespace PhotoBooth.Base.Models.Template
{
    public class TextTemplateComponent : TemplateComponent
    {
        public override TemplateComponentType ComponentType
        {
            get { return TemplateComponentType.TextBlock; }
        }

        /// <summary>
        /// TextLeftPct, TextTopPct and Alignment reach only the HTML, as margins and text-align;
        /// Render does not read them.
        /// </summary>
        public double TextLeftPct { get; set; }
        public double TextTopPct { get; set; }
        public TextAlignment Alignment { get; set; }
        public string Text { get; set; }
        public string FontFamily { get; set; } = "Arial";
        public double FontSizePct { get; set; } = 100;
        public string Color { get; set; } = "#000000";
        public TextTemplateComponent() : base(0)
        {
        }

        public TextTemplateComponent(int index) : base(index)
        {
        }

        public override void Render(Graphics graphics, TemplateComponentPosition position, PhotoTemplate masterTemplate, TemplateInfo info)
        {
            var canvas = masterTemplate.Canvas;
            // The colour and opacity follow the same rules as colour blocks: invalid colours
            // become black and alpha is GetOpacity() * 255.
            var color = GetColor(Color, GetOpacity() * 100);
            var rect = GetRectangle(position, canvas);
            // Text is laid out inside the pixel rectangle. A fresh font and brush are created on
            // every render, and disposed after it.
            using (var br = GetBrush(color))
            using (var font = GetFont(FontFamily, canvas, FontSizePct))
            {
                // No StringFormat is passed, so the bitmap text starts at the rectangle's top-left
                // whatever Alignment holds.
                graphics.DrawString(GetText(masterTemplate, info), font, br, rect);
            }
            graphics.Flush();
        }

        public override string RenderHTML(TemplateComponentPosition position, PhotoTemplate masterTemplate, TemplateInfo info )
        {
            var sb = new StringBuilder();
            sb.AppendFormat("<div style='width:{0}%;height:{1}%;opacity:{2};position:absolute;left:{3}%;top:{4}%;'>",
                GetWidthPct(position), 
                GetHeightPct(position), 
                GetOpacity(),
                GetLeftPct(position), 
                GetTopPct(position));
            // font-size is a percent of the body size. So FontSizePct 120 on an 800-pixel-high
            // canvas gives 48px, against 39.6 points in the bitmap of a 1200-pixel-wide canvas.
            sb.AppendFormat("<div style='font-size:{1}%;color:{2};margin-left:{3}%;margin-top:{4}%;font-family:{5};text-align:{6};'>{0}</div>", GetText(masterTemplate, info), 
                FontSizePct, 
                Color, 
                TextLeftPct, 
                TextTopPct, 
                FontFamily,
                Alignment);
            sb.AppendLine("</div>");
            return sb.ToString();
        }

        protected string GetText(PhotoTemplate masterTemplate, TemplateInfo info)
        {
            return PhotoBooth.Base.Utils.BaseUtil.ReplaceTextContent(this.Text, masterTemplate, info);
        }
    }
}
