/*
 * Holds a point as X and Y percentages of the canvas, with ready-made corner points.
 */
namespace PhotoBooth.Base.Models.Template
{
    public class Coord
    {
        public double X { get; set; }
        public double Y { get; set; }
        public Coord(double xPct, double yPct)
        {
            X = xPct; Y = yPct;
        }

        /// <summary>
        /// These corners are shared instances, and FullCanvas holds TL and BR, so changing their X
        /// or Y moves every full-canvas layer.
        /// </summary>
        public static Coord TL = new Coord(0,0);
        public static Coord TR = new Coord(100, 0);
        public static Coord BL = new Coord(0, 100);
        public static Coord BR = new Coord(100, 100);
    }
}
