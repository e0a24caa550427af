// Stand-in for the vendor's print driver library (IXVEVO.HPDrLib): reads a page range as the user types it.
using System;
using System.Collections.Generic;

namespace IXVEVO.HPDrLib
{
    public static class PrintHelper
    {
        /// <summary>
        /// The pages of a range such as "1-3,5", in the order given; a FormatException for anything
        /// else (no pages, a page below 1, a range that runs backwards).
        /// </summary>
        public static List<int> GetPagesFromRange(string range)
        {
            var pages = new List<int>();
            foreach (var part in (range ?? string.Empty).Split(','))
            {
                var bounds = part.Split('-');
                if (bounds.Length > 2 || !int.TryParse(bounds[0].Trim(), out var first) || first < 1)
                {
                    throw new FormatException($"Not a page range: {range}");
                }
                var last = first;
                if (bounds.Length == 2 && (!int.TryParse(bounds[1].Trim(), out last) || last < first))
                {
                    throw new FormatException($"Not a page range: {range}");
                }
                for (var page = first; page <= last; page++)
                {
                    pages.Add(page);
                }
            }
            return pages;
        }
    }
}
