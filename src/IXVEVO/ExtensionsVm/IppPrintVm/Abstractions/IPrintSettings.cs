/*
 * Declares the complete option set for a print job: the id chosen for each option, plus copies,
 * resolution, render flags and page range. It also has methods to reset the options for a job
 * type, optionally with printer capabilities, and to check them against the defaults.
 */
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using HPResourceInstance.Abstractions;
using System;

namespace IXVEVO.ExtensionsVm.IppPrintVm.Abstractions
{
    public interface IPrintSettings
    {
        string ColorModeId { get; set; }
        /// <summary>
        /// UInt16 limits copies to the range 0 through 65535.
        /// </summary>
        UInt16 Copies { get; set; }
        string MediaSizeId { get; set; }
        string MediaSourceId { get; set; }
        string MediaTypeId { get; set; }
        PrintQualitySupported PrintQualityId { get; set; }
        OrientationSupported OrientationId { get; set; }

        Int32 RenderFlags { get; set; }
        Int32 Resolution { get; set; }
        bool BorderLessEnabled { get; set; }
        string DuplexPrinting { get; set; }
        string RangePrinting { get; set; }
        string PageRange { get; set; }
        string FitPage { get; set; }
        IResourceInstance ResourceInstance { get; set; }
        PrintServicePhotoSize PhotoSizeId { get; set; }

        void Reset(PrintingJobType jobType);
        void Reset(PrintingJobType jobType, PrinterCapabilites printerCapabilites);

        /// <summary>
        /// Declared with new, so it hides object.ToString within this interface. A call made
        /// through an IPrintSettings reference binds to this member.
        /// </summary>
        new String ToString();
        Boolean VerifyDefaults(PrintingJobType jobType, PrinterCapabilites printerCapabilites);
    }
}
