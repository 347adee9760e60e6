namespace PhotoBooth.Base.Models.Template.V2
{
    //Describes the size and position of a layer relative to the canvas using percents.
    //Percents are turned into pixels when drawing
    public class LayerPosition
    {
        //Top left corner of our layer, where 0,0 is top left and 100,100 is bottom right
        public Coord TopLeft { get; set; } 
        //Bottom right corner of our layer, which defines its height and width
        public Coord BottomRight { get; set; }
        //The amount to rotate the layer by, in degrees. e.g. 20, which rotates it 20° clockwise
        public float Angle { get; set; } = 0;

        public LayerPosition(Coord tl, Coord br, float angle = 0)
        {
            TopLeft = tl;
            BottomRight = br;
            Angle = angle;
        }

        /// <summary>
        /// A shared static instance; changing its coordinates or angle changes every layer that
        /// uses it.
        /// </summary>
        public static LayerPosition FullCanvas = new LayerPosition(Coord.TL, Coord.BR);
    }
}
