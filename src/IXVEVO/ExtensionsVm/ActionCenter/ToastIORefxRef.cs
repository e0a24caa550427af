/*
 * Maps status names to lists of numeric codes and lets callers fetch the list for one name. The
 * table is built once, when the class is first used, and only the lookup method reads it. The
 * lookup hands back the stored list object itself.
 */
using System.Collections.Generic;
using Foundation;
using AppKit;
using CoreGraphics;
using Newtonsoft.Json;
using System.Net.Http;

namespace IXVEVO.ExtensionsVm.ActionCenter
{
    class ToastIORefxRef
    {
        /// <summary>
        /// Keys use the default case-sensitive string comparer, so "mediajam" finds nothing. A code
        /// can appear under several keys: 65946 is listed for AttentionRequired, MediaJam and
        /// CarriageStall. Because of this, the table can't be inverted into a one-code-to-one-name
        /// map. readonly fixes only the dictionary reference, and the lists inside stay mutable.
        /// </summary>
        static public readonly Dictionary<string, List<uint>> xRef = new Dictionary<string, List<uint>>
        {
            { "AttentionRequired", new List<uint>{ 65955,65983,65984,65985,65986,65994,65956,65957,65988,65958,65713,65959,65962,65711,65989,65963,65964,65974,65975,65976,65977,65978,65979,65980,65981,65982,65990,65943,65579,66012,65578,65566,65946,66007,65946,66007,65947,65726,65946,66007,66074,65993 } },
            { "DoorOpen", new List<uint>{ 65568,65568,65568,65724,65969,65970,65725,65760,65902,66022,65869} },
            {"CoverOpen", new List<uint>{} },
            { "MarkerSupplyEmpty", new List<uint>{65539,65674,65782 } },
            { "MarkerSupplyLow", new List<uint>{65557,65681,65834,65802,65558,65682,65669,65698,66086,65847,65546,65776,65831,65672,65916,65805,66039,66040,66041,66042,66085, 65764,65801,65848} },
            { "MediaEmpty", new List<uint>{65583,65582,65564,65888,65728,65729,65730,66032,66033} },
            { "MediaJam", new List<uint>{65585,65584,65563,65703,65942,65946,66007,66025,66026,66027,66028,66029,66030} },
            { "MediaLow", new List<uint>{66081} },
            { "MediaNeeded", new List<uint>{66090, 65867, 65867,65803,65921,66031} },
            { "Jam", new List<uint>{} },
            { "None", new List<uint>{} },
            { "Paused", new List<uint>{} },
            { "OutputAreaAlmostFull", new List<uint>{} },
            { "OutputAreaFull", new List<uint>{65757, 65991, 66087} },
            { "MemoryOut", new List<uint>{66037, 66038, 65670} },
            { "MarkerSupplyCounterfeitQuestion", new List<uint>{65592, 65685, 65838} },
            { "MarkerSupplyFailure", new List<uint>{65542, 65675, 65829} },
            { "MarkerSupplyMissing", new List<uint>{65537, 65769, 65827, 65589, 65690, 66034} },
            { "MarkerSupplyIncompatible", new List<uint>{65543, 65676, 65830, 65590, 65591, 65688, 65598, 65689, 65842, 66084 } },
            { "MarkerSupplySetupNeeded", new List<uint>{65590} },
            { "MarkerSupplyUpgradable", new List<uint>{65549, 65677} },
            { "MarkerSupplyNonHP", new List<uint>{65559, 65683, 65835,66036} },
            { "MarkerSupplyGenuine", new List<uint>{65561, 65684, 65836, 65862, 66006, 65766, 65794, 65796, 65844, 65850, 65851, 65849 } },
            { "StartupRoutineFailed", new List<uint>{65599} },
            { "InReserveMode", new List<uint>{65603, 65691, 65604, 65692, 65618, 65696, 65619, 65697, 65783, 65784, 65785, 65786} },
            { "MediaMismatch", new List<uint>{65716, 65717, 65573, 65701, 65573, 65936, 66060, 66061, 65905} },
            { "CarriageStall", new List<uint>{65726, 65946, 65943, 66007, 65947, 65579, 66012, 65578, 65566, 65946} },
            { "SensorError", new List<uint>{65541, 66023, 65907, 65800, 65610, 65736, 66021} },
            { "Unavailable", new List<uint>{}}
        };
        /// <summary>
        /// Returns the code list for one status name. Names such as CoverOpen give an empty list,
        /// and names not in the table give null, so callers must handle both cases.
        /// </summary>
        public static List<uint> ToastIORefs (string sToastMessage)
        {
            // ContainsKey throws ArgumentNullException for a null name, so null input never
            // reaches the null return below.
            if (xRef.ContainsKey (sToastMessage))
            {
                // This is the shared list held by the table, so adding or removing items through
                // it changes what every later caller sees.
                return xRef [sToastMessage];
            }
            // Unknown names end here, including known names written with different casing.
            return null;
        }
    }
}
