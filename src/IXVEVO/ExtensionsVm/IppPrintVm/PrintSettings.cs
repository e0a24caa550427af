/*
 * Holds one print job's choices and fills them with defaults for the job type, checked against
 * what the printer reports. Reset sets fixed defaults and picks each paper choice through Default:
 * the wanted value if the printer lists it or lists nothing, else the printer's first.
 * VerifyDefaults repairs a stored set by building a fresh default instance and taking its paper
 * values wherever the stored one is null or unsupported. The parameterless constructor and
 * settable properties suit XmlSerializer, which skips ResourceInstance.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// The choices of one print job, kept as XML between jobs; a new one holds the defaults of its
    /// job type that the printer supports.
    /// </summary>
    public class PrintSettings : IPrintSettings
    {
        /// <summary>
        /// Leaves every property at its type default, such as null strings and zero copies, until
        /// Reset or deserialization fills it.
        /// </summary>
        public PrintSettings()
        {
        }

        public PrintSettings(PrintingJobType jobType, PrinterCapabilites printerCapabilites, IResourceInstance resourceInstance, ILogHelper logger)
        {
            ResourceInstance = resourceInstance;
            Reset(jobType, printerCapabilites);
        }

        public string ColorModeId { get; set; }

        public UInt16 Copies { get; set; }

        public string MediaSizeId { get; set; }

        public string MediaSourceId { get; set; }

        public string MediaTypeId { get; set; }

        public PrintQualitySupported PrintQualityId { get; set; }

        public OrientationSupported OrientationId { get; set; }

        public Int32 RenderFlags { get; set; }

        public Int32 Resolution { get; set; }

        public bool BorderLessEnabled { get; set; }

        public string DuplexPrinting { get; set; }

        public string RangePrinting { get; set; }

        public string PageRange { get; set; }

        public string FitPage { get; set; }

        /// <summary>
        /// Left out of the XML, so after deserializing it stays null until it is set again.
        /// </summary>
        [XmlIgnore]
        public IResourceInstance ResourceInstance { get; set; }

        public PrintServicePhotoSize PhotoSizeId { get; set; }

        public void Reset(PrintingJobType jobType)
        {
            // With no capabilities every Default call keeps its wanted value and Resolution falls
            // back to 300.
            Reset(jobType, null);
        }

        public void Reset(PrintingJobType jobType, PrinterCapabilites printerCapabilites)
        {
            var photo = jobType == PrintingJobType.Photo;
            Copies = 1;
            ColorModeId = "color";
            PrintQualityId = PrintQualitySupported.Normal;
            OrientationId = OrientationSupported.Portrait;
            RenderFlags = photo ? PrintIppViewModel.RF_PHOTO : PrintIppViewModel.RF_PDF;
            Resolution = printerCapabilites?.DefaultResolution ?? 300;
            BorderLessEnabled = false;
            DuplexPrinting = "one-sided";
            RangePrinting = "all";
            PageRange = string.Empty;
            FitPage = "fit";
            PhotoSizeId = PrintServicePhotoSize.psFullPage;
            // Example: for a photo job on a printer whose size list lacks the 4x6 index size, the
            // first listed size is taken; a null or empty list keeps the 4x6 size.
            MediaSizeId = Default(printerCapabilites?.MediaSizesSupported, photo ? "na_index-4x6_4x6in" : "na_letter_8.5x11in");
            MediaTypeId = Default(printerCapabilites?.MediaTypesSupported, photo ? "photographic-glossy" : "stationery");
            MediaSourceId = Default(printerCapabilites?.MediaSourcesSupported, "auto");
        }

        /// <summary>
        /// Puts back the default of each paper choice the printer does not support; true when it
        /// changed one.
        /// </summary>
        public Boolean VerifyDefaults(PrintingJobType jobType, PrinterCapabilites printerCapabilites)
        {
            // Built with a null logger; only its paper values are read, so they follow the same
            // Reset rules for this job type and printer.
            var defaults = new PrintSettings(jobType, printerCapabilites, ResourceInstance, null);
            var updated = false;
            // Each call can set updated but never clears it, so one replaced value among the three
            // makes the result true.
            MediaSizeId = Verified(MediaSizeId, printerCapabilites?.MediaSizesSupported, defaults.MediaSizeId, ref updated);
            MediaTypeId = Verified(MediaTypeId, printerCapabilites?.MediaTypesSupported, defaults.MediaTypeId, ref updated);
            MediaSourceId = Verified(MediaSourceId, printerCapabilites?.MediaSourcesSupported, defaults.MediaSourceId, ref updated);
            return updated;
        }

        public override String ToString()
        {
            return $"{MediaSizeId} {MediaTypeId} {MediaSourceId} {ColorModeId} {PrintQualityId} {OrientationId} {DuplexPrinting} copies:{Copies} range:{RangePrinting} {PageRange} fit:{FitPage} borderless:{BorderLessEnabled}";
        }

        /// <summary>
        /// The wanted value when the printer supports it or names nothing, else its first.
        /// </summary>
        private static string Default(List<string> supported, string wanted)
        {
            // Example: supported {A, B} and wanted C gives A; wanted B gives B. Matching is exact
            // string equality.
            return supported == null || supported.Count == 0 || supported.Contains(wanted) ? wanted : supported[0];
        }

        private static string Verified(string value, List<string> supported, string fallback, ref bool updated)
        {
            // Unlike Default, a null capabilities list accepts any non-null value; a null value is
            // always replaced and counts as an update.
            if (value != null && (supported == null || supported.Contains(value)))
            {
                return value;
            }
            updated = true;
            return fallback;
        }
    }
}
