/*
 * Describes a print's size and resolution, with three preset sizes at 300 DPI. Height and Width
 * are in Units, so FourBySix at 300 DPI spans 1200 by 1800 dots.
 */
using PhotoBooth.Base.Models;

namespace PhotoBooth.Base
{
    public class PrintSize
    {
        public double Height { get; set; }
        public double Width { get; set; }
        public SizeUnit Units { get; set; }
        public int ResolutionDPI { get; set; }
        public static PrintSize FourBySix = new PrintSize { Height = 4, Width = 6, Units = SizeUnit.Inches, ResolutionDPI = 300 };
        public static PrintSize FiveBySeven = new PrintSize { Height = 5, Width = 7, Units = SizeUnit.Inches, ResolutionDPI = 300 };
        /// <summary>
        /// Unlike the other two presets, Height is the longer side here.
        /// </summary>
        public static PrintSize ElevenByEightPtFive = new PrintSize { Height = 11, Width = 8.5, Units = SizeUnit.Inches, ResolutionDPI = 300 };

    }
}
