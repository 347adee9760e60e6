/*
 * Holds a template's pixel size and its layers, and turns them into either a GDI+ bitmap or an
 * HTML page. Each layer is a component plus a position, stored in two dictionaries under one Guid
 * that AddLayer creates. Both renderers walk the layers sorted by the component's Index, so later
 * layers draw over earlier ones. Each component gets its position, the master template and the
 * TemplateInfo.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

namespace PhotoBooth.Base.Models.Template
{
    public class TemplateCanvas
    {
        public int WidthPx { get; set; }
        public int HeightPx { get; set; }

        /// <summary>
        /// Components and Positions must hold the same keys. Both renderers index Positions by each
        /// component's key and throw on a missing one.
        /// </summary>
        public Dictionary<Guid, TemplateComponent> Components = new Dictionary<Guid, TemplateComponent>();
        public Dictionary<Guid, TemplateComponentPosition> Positions { get; set; } = new Dictionary<Guid, TemplateComponentPosition>();

        public TemplateComponentPosition Position = TemplateComponentPosition.FullCanvas;
        
        public TemplateCanvas()
        {
        }

        public TemplateCanvas(int widthPx, int heightPx)
        {
            WidthPx = widthPx; HeightPx = heightPx;
        }

        public int AddLayer(TemplateComponent component, 
            TemplateComponentPosition position)
        {
            Guid uid = Guid.NewGuid();
            Positions.Add(uid, position);
            Components.Add(uid, component);
            // Index becomes the layer count minus one and is returned. If one component object is
            // added twice, both entries share that object and so both carry the later Index; for
            // example, layers 1 and 2 both become 2.
            return component.Index = Components.Count - 1;
        }

        public string RenderHTML(PhotoTemplate masterTemplate, TemplateInfo info)
        {
            var sb = new StringBuilder();
            sb.AppendLine("<html>");
            sb.AppendLine("<head></head>");
            // The body font size is HeightPx / 20 in whole pixels, so 800 gives 40px. Text layers
            // size their fonts as a percentage of this.
            sb.AppendFormat("<body style='font-size:{0}px;'>\r\n", HeightPx / 20);
            sb.AppendFormat("<div style='width:{0}px;height:{1}px;position:absolute;left:0%;top:0%;border:1px solid #000;'>\r\n", WidthPx, HeightPx);
            foreach(var comp in from c in Components orderby c.Value.Index select c)
            {
                var pos = Positions[comp.Key];
                sb.AppendLine(comp.Value.RenderHTML(pos, masterTemplate, info));
            }
            sb.AppendLine("</div>");
            sb.AppendLine("</body>");
            sb.AppendLine("</html>");
            return sb.ToString();
        }

        /// <summary>
        /// The caller owns the returned bitmap; only the Graphics is disposed here.
        /// </summary>
        public Bitmap Render(PhotoTemplate masterTemplate, TemplateInfo info)
        {
            var img = new Bitmap(WidthPx, HeightPx);
            using (var gfx = Graphics.FromImage(img))
            {
                foreach(var comp in from c in Components orderby c.Value.Index select c)
                {
                    var pos = Positions[comp.Key];
                    comp.Value.Render(gfx, pos, masterTemplate, info);
                }
            }
            return img;
        }

    }
}
