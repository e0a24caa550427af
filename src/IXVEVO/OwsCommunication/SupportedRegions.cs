/*
 * Keeps two process-wide lists of region codes, one for II and one for Hpc support. The Set
 * methods replace a list in full. The IsCurrentRegion methods then test a region against it.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.OwsCommunication
{
    public static class SupportedRegions
    {
        /// <summary>
        /// Clears the list first, so null or an empty list leaves no region supported. Otherwise
        /// the entries are copied in, duplicates included.
        /// </summary>
        public static void SetIIRegions(List<string> regions)
        {
            SupportedIIRegions.Clear();
            if (regions != null)
            {
                SupportedIIRegions.AddRange(regions);
            }
        }

        public static void SetHpcRegions(List<string> regions)
        {
            SupportedHpcRegions.Clear();
            if (regions != null)
            {
                SupportedHpcRegions.AddRange(regions);
            }
        }

        /// <summary>
        /// Membership uses ordinal string equality, so case must match exactly. An empty list
        /// returns false before Contains runs. A null region is false unless null was added to the
        /// list.
        /// </summary>
        public static bool IsCurrentRegionIInkSupported(String currentRegion)
        {
            bool ret = false;
            try
            {
                ret = SupportedIIRegions != null && SupportedIIRegions.Count > 0 && SupportedIIRegions.Contains(currentRegion);
            }
            catch (Exception) { }

            return ret;
        }

        public static bool IsCurrentRegionHpcSupported(String currentRegion)
        {
            bool ret = false;
            try
            {
                ret = SupportedHpcRegions != null && SupportedHpcRegions.Count > 0 && SupportedHpcRegions.Contains(currentRegion);
            }
            catch (Exception) { }

            return ret;
        }

        /// <summary>
        /// The getter returns the live list, so callers can edit it without going through
        /// SetIIRegions.
        /// </summary>
        public static List<string> SupportedIIRegions { get; } = new List<string>();

        public static List<string> SupportedHpcRegions { get; } = new List<string>();
    }
}
