/*
 * Base for V2 layer components. Each subclass implements Render and uses the shared helpers to
 * turn a percentage LayerPosition into a pixel Rectangle on the FileTemplate. The helpers also
 * resolve colour, font, brush and opacity, and draw rotated about the rectangle's centre.
 * LayerComponentConverter reads JSON for the abstract type, picking the concrete subclass from the
 * LayerType field. Its contract resolver removes the converter for concrete subclasses, so that
 * inner deserialisation does not re-enter ReadJson. CanWrite is false, so writing falls back to
 * default serialisation.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhotoBooth.Base.DB;
using PhotoBooth.Base.Utils;

namespace PhotoBooth.Base.Models.Template.V2
{
    [JsonConverter(typeof(LayerComponentConverter))]
    public abstract class LayerComponent
    {
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public abstract LayerType LayerType { get; }
        /// <summary>
        /// Accepts either a percent (1–100) or a fraction below 1; see GetOpacity.
        /// </summary>
        public double Opacity { get; set; } = 100;

        public abstract void Render(Graphics graphics, FileTemplate template, LayerPosition position);

        /// <summary>
        /// Percent to fraction, e.g. 25 becomes 0.25.
        /// </summary>
        private double GetPct(double num)
        {
            return num / 100;
        }

        /// <summary>
        /// Width as a fraction of the canvas, e.g. TopLeft.X 10 and BottomRight.X 60 give 0.5.
        /// </summary>
        public double GetWidthPct(LayerPosition position)
        {
            return GetPct(position.BottomRight.X - position.TopLeft.X);
        }

        public double GetHeightPct(LayerPosition position)
        {
            return GetPct(position.BottomRight.Y - position.TopLeft.Y);
        }

        public double GetTopPct(LayerPosition position)
        {
            return GetPct(position.TopLeft.Y);
        }

        public double GetLeftPct(LayerPosition position)
        {
            return GetPct(position.TopLeft.X);
        }

        /// <summary>
        /// The cast truncates toward zero, e.g. 0.5 of 1200 px gives 600.
        /// </summary>
        public int GetWidth(LayerPosition position, int totalWidth)
        {
            return (int)(GetWidthPct(position) * totalWidth);
        }

        public int GetLeft(LayerPosition position, int totalWidth)
        {
            return (int)(GetLeftPct(position) * totalWidth);
        }

        public int GetHeight(LayerPosition position, int totalHeight)
        {
            return (int)(GetHeightPct(position) * totalHeight);
        }

        public int GetTop(LayerPosition position, int totalHeight)
        {
            return (int)(GetTopPct(position) * totalHeight);
        }

        /// <summary>
        /// Values under 1 are taken as fractions already, and 1 or more as percents. So 0.5 gives
        /// 0.5, 50 gives 0.5, 100 gives 1, and 1 itself gives 0.01.
        /// </summary>
        public double GetOpacity()
        {
            if (Opacity < 1)
            {
                return Opacity;
            }

            return Opacity / 100;
        }

        /// <summary>
        /// Example: TopLeft (10,20) and BottomRight (60,70) on a 1200×1800 canvas give left 120,
        /// top 360, width 600, height 900.
        /// </summary>
        public Rectangle GetRectangle(LayerPosition position, FileTemplate canvas)
        {
            int left = GetLeft(position, canvas.WidthPx);
            int top = GetTop(position, canvas.HeightPx);
            int width = GetWidth(position, canvas.WidthPx);
            int height = GetHeight(position, canvas.HeightPx);
            return new Rectangle(left, top, width, height);
        }

        /// <summary>
        /// Rotates about the rectangle's centre, using integer halves, so width 601 centres at
        /// Left+300. Setting Transform replaces whatever was there. ResetTransform restores
        /// identity afterwards, so the next layer starts unrotated.
        /// </summary>
        public void DrawAngledRectangle(Graphics g, Rectangle r, Brush b, float angle)
        {
            using (Matrix m = new Matrix())
            {
                m.RotateAt(angle, new PointF(r.Left + (r.Width / 2), r.Top + (r.Height / 2)));
                g.Transform = m;
                g.FillRectangle(b, r);
                g.ResetTransform();
            }
        }


        /// <summary>
        /// Same rotation scheme as DrawAngledRectangle; text is laid out inside r according to fmt.
        /// </summary>
        public void DrawAngledString(Graphics g, Rectangle r, string s, Font f, Brush b, StringFormat fmt, float angle)
        {
            using (Matrix m = new Matrix())
            {
                m.RotateAt(angle, new PointF(r.Left + (r.Width / 2), r.Top + (r.Height / 2)));
                g.Transform = m;
                g.DrawString(s, f, b, r, fmt);
                g.ResetTransform();
            }
        }

        public void DrawAngledImage(Graphics g, Image img, Rectangle r, float angle)
        {
            using (Matrix m = new Matrix())
            {
                m.RotateAt(angle, new PointF(r.Left + (r.Width / 2), r.Top + (r.Height / 2)));
                g.Transform = m;
                // At 100 the image draws unchanged; otherwise alpha is scaled by GetOpacity, so
                // 50 and 0.5 both give half.
                if (Opacity != 100)
                {
                    // A new ColorMatrix is identity; Matrix33 scales only the alpha channel.
                    ColorMatrix colorMatrix = new ColorMatrix();
                    colorMatrix.Matrix33 = (float)GetOpacity();
                    using (ImageAttributes imgAttribute = new ImageAttributes())
                    {
                        imgAttribute.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                        g.DrawImage(img, r, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, imgAttribute);
                    }
                }
                else
                {
                    g.DrawImage(img, r);
                }
                g.ResetTransform();
            }
        }

        /// <summary>
        /// Strings that fail the HTML colour check fall back to black. Hex strings go through
        /// ColorTranslator, and other valid strings are treated as named colours. The opacity
        /// argument is in percent.
        /// </summary>
        public static Color GetColor(string color, double opacity = 100)
        {
            Color definedColor = Color.Black;
            if (BaseUtil.IsValidHTMLColor(color))
            {
                if (BaseUtil.IsValidHexColor(color))
                {
                    definedColor = ColorTranslator.FromHtml(color);
                }
                else
                {
                    definedColor = Color.FromName(color);
                }
            }

            // Alpha is opacity × 2.55, e.g. 50 gives 127.
            if (opacity != 100)
            {
                // Alpha is opacity × 2.55, e.g. 50 gives 127.
                return Color.FromArgb((int)(opacity * 2.55), definedColor.R , definedColor.G, definedColor.B);
            }
            
            return definedColor;
        }

        /// <summary>
        /// The factor is 33/1200 = 0.0275, and mod equals the scaled width, so the point size
        /// depends only on WidthPx. For example, width 1200 gives 33, and with the default size 5
        /// the result is 33 × 5 / 5.5 = 30 points.
        /// </summary>
        public Font GetFont(string fontName, double? size, FileTemplate template)
        {
            int standardSize = 1200;
            float factor = 33f / standardSize;
            float width = factor * template.WidthPx;
            float height = factor * template.HeightPx;
            double mod = (width / height) * height;

            double modTemplatePts = mod * (size ?? 5) / 5.5;
            
            return new Font(fontName, (float)modTemplatePts);
        }

        /// <summary>
        /// The returned brush belongs to the caller.
        /// </summary>
        public Brush GetBrush(Color color)
        {
            return new SolidBrush(color);
        }
    }

    public class LayerComponentConverter : JsonConverter
    {
        /// <summary>
        /// Shared by every ReadJson call; the resolver makes concrete subclasses deserialise
        /// without this converter.
        /// </summary>
        private static JsonSerializerSettings SubclassConversion =
            new JsonSerializerSettings {ContractResolver = new LayerComponentSpecifiedConcreteClassConverter()};
        
        /// <summary>
        /// With CanWrite false, Newtonsoft serialises components normally and never calls
        /// WriteJson.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(LayerComponent);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            // Loads the whole object so LayerType can be read before the target type is chosen.
            // The object is then re-parsed from its text as that subclass.
            JObject jObject = JObject.Load(reader);
            // A missing or unknown LayerType throws, as does anything outside the listed cases.
            if (!Enum.TryParse(jObject["LayerType"]?.ToString(), out LayerType type))
            {
                throw new Exception("Unknown LayerType");
            }

            switch (type)
            {
                case LayerType.ColorBlock:
                    return JsonConvert.DeserializeObject<ColorBlockLayerComponent>(jObject.ToString(), SubclassConversion);
                case LayerType.Image:
                    return JsonConvert.DeserializeObject<ImageLayerComponent>(jObject.ToString(), SubclassConversion);
                case LayerType.TextBlock:
                    return JsonConvert.DeserializeObject<TextBlockLayerComponent>(jObject.ToString(), SubclassConversion);
                case LayerType.QRCode:
                    return JsonConvert.DeserializeObject<QRCodeLayerComponent>(jObject.ToString(), SubclassConversion);
                default:
                    throw new Exception();
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
    
    /// <summary>
    /// Returns no converter for concrete LayerComponent types. This stops the inherited converter
    /// attribute from sending subclass deserialisation back into ReadJson. Abstract and unrelated
    /// types keep the normal lookup.
    /// </summary>
    public class LayerComponentSpecifiedConcreteClassConverter : Newtonsoft.Json.Serialization.DefaultContractResolver
    {
        protected override JsonConverter ResolveContractConverter(Type objectType)
        {
            if (typeof(LayerComponent).IsAssignableFrom(objectType) && !objectType.IsAbstract)
                return null;

            return base.ResolveContractConverter(objectType);
        }
    }
}
