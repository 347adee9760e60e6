/*
 * Parses, formats and deduplicates print dimensions written as height by width in inches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PhotoBooth.Base.Models.Print
{
    public class PrintSize
    {
        public double WidthInches { get; set; }
        public double HeightInches { get; set; }

        public double AspectRatio
        {
            get
            {
                return WidthInches / HeightInches;
            }
        }

        public PrintSize()
        {
        }

        public PrintSize(double widthInches, double heightInches)
        {
            WidthInches = widthInches;
            HeightInches = heightInches;
        }

        public PrintSize(string size)
        {
            if (string.IsNullOrEmpty(size) || !size.ToLower().Contains("x"))
            {
                throw new Exception("Invalid size");
            }
            var splits = size.Split('x');
            // The earlier check lowercases the text but the split does not, so "4X6" passes that
            // check and then throws here because it yields only one piece.
            if (splits.Length != 2)
            {
                throw new Exception("Invalid size '" + size + "'");
            }
            // The first number is the height and the second the width: "4x6" gives HeightInches 4
            // and WidthInches 6, so AspectRatio is 1.5 and ToString returns "4x6" again.
            string sWidth = splits[1];
            string sHeight = splits[0];
            WidthInches = double.Parse(sWidth);
            HeightInches = double.Parse(sHeight);
        }

        public override string ToString()
        {
            // The 0.## format drops trailing zeros, so 4.0 prints as 4 and 8.50 as 8.5.
            return $@"{HeightInches:0.##}x{WidthInches:0.##}";
        }

        public static List<PrintSize> GetDistinct(List<PrintSize> sizes)
        {
            List<PrintSize> final = new List<PrintSize>();
            // Keeps the first of each equal width and height pair in input order; a null list
            // throws.
            sizes.ForEach(s =>
            {
                if (!final.Any(f => f.WidthInches == s.WidthInches && f.HeightInches == s.HeightInches))
                {
                    final.Add(s);
                }
            });
            return final;
        }
    }
}
