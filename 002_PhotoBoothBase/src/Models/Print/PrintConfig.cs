/*
 * Holds the print settings a product carries: target printers, orientation, pixel size, resolution
 * and template, with a ratio derived from the pixel size.
 */
using PhotoBooth.Base.Models.Template;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using PhotoBooth.Base.Models.Base;

namespace PhotoBooth.Base.Models.Print
{
    public class PrintConfig
    {
        public List<Printer> Printers { get; set; } = new List<Printer>();

        public PrintOrientation Orientation { get; set; }

        public int WidthPx { get; set; }
        public int HeightPx { get; set; }
        public int DotsPerInch { get; set; } = 250;
        /// <summary>
        /// Floating-point width over height, e.g. 1800 by 1200 gives 1.5; a zero HeightPx yields
        /// Infinity, or NaN when both are zero.
        /// </summary>
        public double Ratio { get => (double)WidthPx / (double)HeightPx; }

        public PhotoTemplate Template { get; set; }
    }
}
