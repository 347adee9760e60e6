/*
 * Contract for printable items: settable print counters and a nullable last-printed time, plus a
 * Print call taking the user and a quantity.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PhotoBooth.Base.Models.Base;
using System;

namespace PhotoBooth.Base.Models.Print
{
    public interface IPrintable
    {

        int PrintCount { get; set; }

        int CopiesPrinted { get; set; }

        DateTime? LastPrinted { get; set; }

        void Print(User user, int quantity);

    }
}
