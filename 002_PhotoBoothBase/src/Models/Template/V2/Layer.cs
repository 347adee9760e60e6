/*
 * Pairs a component with where it sits on the canvas.
 */
using PhotoBooth.Base.Utils;

namespace PhotoBooth.Base.Models.Template.V2
{
    public class Layer
    {
        public LayerPosition Position { get; set; }
        public LayerComponent Component { get; set; }
    }
}
