/*
 * Marks a layer's box by its top-left and bottom-right corners in canvas percent. FullCanvas is
 * one shared instance.
 */
namespace PhotoBooth.Base.Models.Template
{
    public class TemplateComponentPosition
    {
        public Coord TopLeft { get; set; }
        public Coord BottomRight { get; set; }

        public TemplateComponentPosition(Coord tl, Coord br)
        {
            TopLeft = tl; BottomRight = br;
        }

        public static TemplateComponentPosition FullCanvas = new TemplateComponentPosition(Coord.TL, Coord.BR);

    }
}
