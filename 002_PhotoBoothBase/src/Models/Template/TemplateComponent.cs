/*
 * Base for template layers. It holds a layer's share of its box, its opacity and its stacking
 * Index. It turns a TemplateComponentPosition into canvas percentages, pixel rectangles, colours,
 * fonts and brushes for subclasses. Subclasses supply ComponentType and the two render methods,
 * which the canvas calls in Index order. The percent helpers feed the HTML output directly, and
 * the integer helpers multiply them by the canvas pixel size for GDI+.
 */
using Newtonsoft.Json;
using System;

namespace PhotoBooth.Base.Models.Template
{
    using System.Drawing;
    using System.Drawing.Text;

    /// <summary>
    /// Json.NET reads and writes this abstract type through TemplateComponentConverter.
    /// </summary>
    [JsonConverter(typeof(TemplateComponentConverter))]
    public abstract class TemplateComponent
    {
        public abstract TemplateComponentType ComponentType { get; }

        public int Index { get; set; }
        /// <summary>
        /// HeightPct and WidthPct are percentages of the position box, not of the canvas; 100 fills
        /// the box.
        /// </summary>
        public double HeightPct { get; set; } = 100;
        public double WidthPct { get; set; } = 100;
        public double Opacity { get; set; } = 100;

        protected TemplateComponent(int index)
        {
            Index = index;
        }

        public double GetWidthPct(TemplateComponentPosition position)
        {
            // This is the box width in canvas percent scaled by WidthPct. A box from 10 to 40 at
            // WidthPct 100 gives 30, and at WidthPct 60 gives 18.
            return (WidthPct * (position.BottomRight.X - position.TopLeft.X)) / 100;
        }

        public double GetHeightPct(TemplateComponentPosition position)
        {
            return (HeightPct * (position.BottomRight.Y - position.TopLeft.Y)) / 100;
        }

        public double GetTopPct(TemplateComponentPosition position)
        {
            return position.TopLeft.Y;
        }

        public double GetLeftPct(TemplateComponentPosition position)
        {
            return position.TopLeft.X;
        }

        public int GetWidth(TemplateComponentPosition position, int totalWidth)
        {
            // The cast truncates the product before the integer division. For example, 30 on a
            // 1200-pixel canvas gives 36000 / 100 = 360, and 33.3 gives 39960 / 100 = 399.
            return (int) (GetWidthPct(position) * totalWidth) / 100;
        }

        public int GetLeft(TemplateComponentPosition position, int totalWidth)
        {
            return (int) (GetLeftPct(position) * totalWidth) / 100;
        }

        public int GetHeight(TemplateComponentPosition position, int totalHeight)
        {
            return (int) (GetHeightPct(position) * totalHeight) / 100;
        }

        public int GetTop(TemplateComponentPosition position, int totalHeight)
        {
            return (int) (GetTopPct(position) * totalHeight) / 100;
        }

        public double GetOpacity()
        {
            // Values below 1 count as a fraction already, and 1 or above as a percent. So 0.5 and
            // 50 both give 0.5, while 1 gives 0.01.
            if (Opacity < 1)
            {
                return Opacity;
            }
            else
            {
                return Opacity / 100;
            }
        }

        /// <summary>
        /// Left and width are truncated separately, so left plus width can miss the truncated right
        /// edge by a pixel.
        /// </summary>
        public Rectangle GetRectangle(TemplateComponentPosition position, TemplateCanvas canvas)
        {
            var left = GetLeft(position, canvas.WidthPx);
            var top = GetTop(position, canvas.HeightPx);
            var width = GetWidth(position, canvas.WidthPx);
            var height = GetHeight(position, canvas.HeightPx);
            return new Rectangle(left, top, width, height);
        }

        /// <summary>
        /// opacity is a percent. At exactly 100 the parsed colour keeps its own alpha; any other
        /// value replaces it.
        /// </summary>
        public Color GetColor(string color, double opacity = 100)
        {
            Color clr;
            var validColor = Utils.BaseUtil.IsValidHTMLColor(color);
            if (validColor)
            {
                // Hex strings go through ColorTranslator.FromHtml, other strings BaseUtil accepts
                // go through Color.FromName, and rejected strings become black.
                if (Utils.BaseUtil.IsValidHexColor(color))
                {
                    clr = ColorTranslator.FromHtml(color);
                }
                else
                {
                    clr = Color.FromName(color);
                }
            }
            else
            {
                clr = System.Drawing.Color.Black;
            }
            if (opacity != 100)
            {
                // Alpha here is opacity times 2.55 truncated. For example, 80 gives 204 and 65
                // gives 165. FromArgb throws when the result is outside 0 to 255.
                return System.Drawing.Color.FromArgb((int)(opacity * 2.55), clr.R, clr.G, clr.B);
            }
            else
            {
                return clr;
            }
        }

        public Font GetFont(string fontName, TemplateCanvas canvas, double fontPct)
        {
            // The size is 33 points on a 1200-pixel-wide canvas, scaled by canvas width and
            // fontPct. For example, 600 pixels at 120 gives 33 * 0.5 * 1.2 = 19.8.
            int standardSize = 1200;
            int standardFontSize = 33;
            float scale = canvas.WidthPx / (float)standardSize;
            double fontSize = standardFontSize * scale * (fontPct / 100);
            var f = new Font(fontName,(float) fontSize);
            return f;
        }

        public Brush GetBrush(Color color)
        {
            // Returns a new brush, which the caller owns and disposes.
            return new SolidBrush(color);
        }

        public abstract void Render(Graphics graphics, 
            TemplateComponentPosition position, 
            PhotoTemplate masterTemplate,
            TemplateInfo info);

        public abstract string RenderHTML(TemplateComponentPosition position, PhotoTemplate masterTemplate, TemplateInfo info);


    }
}
