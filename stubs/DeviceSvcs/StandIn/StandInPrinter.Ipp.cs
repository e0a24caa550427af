// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a stand-in printer as an IPP printer: what it prints
// (its kind decides the papers, a colour supply colour, a duplex unit both sides; custom sizes in its range), the paper loaded in its
// sources (and its roll), and the jobs sent to it, whose pages it counts from the document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.Ipp;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public partial class StandInPrinter
    {
        private static readonly string[] MediaSizes = { "na_letter_8.5x11in", "na_legal_8.5x14in", "iso_a4_210x297mm", "na_index-4x6_4x6in", "na_5x7_5x7in" };
        private static readonly string[] DocumentFormats = { "application/pdf", "image/jpeg", "image/png" };

        private bool Inkjet => Technology != "Laser";

        private bool Color => Supplies.Any(s => s.SupplyCode != SupplyCodes.BLACK);

        public List<string> SidesSupported => DuplexSupported ? new List<string> { "one-sided", "two-sided-long-edge", "two-sided-short-edge" } : new List<string> { "one-sided" };

        public List<string> ColorModesSupported => Color ? new List<string> { "color", "monochrome" } : new List<string> { "monochrome" };

        public PrinterCapabilites Capabilities()
        {
            return new PrinterCapabilites
            {
                MediaSizesSupported = MediaSizes.Concat(new[] { CustomMin, CustomMax }.Where(s => s != null)).ToList(),
                MediaTypesSupported = Inkjet ? new List<string> { "stationery", "photographic-glossy", "photographic-matte" } : new List<string> { "stationery" },
                MediaSourcesSupported = (Inkjet ? new List<string> { "auto", "main", "photo" } : new List<string> { "auto", "main" }).Concat(RollWidth > 0 ? new[] { "main-roll" } : new string[0]).ToList(),
                ColorModesSupported = ColorModesSupported,
                PrintQualitiesSupported = new List<string> { "draft", "normal", "high" },
                DocFormatSupported = DocumentFormats.ToList(),
                CopiesSupported = 99,
                PrintQuality = 4,
                DefaultResolution = 600
            };
        }

        /// <summary>
        /// Letter paper in the main tray, 4x6 photo paper in an inkjet's photo tray, a roll where it has one
        /// (sizes and margins in hundredths of a millimetre).
        /// </summary>
        public List<IMediaCollection> MediaReady()
        {
            var ready = new List<IMediaCollection>
            {
                new MediaCollection { MediaSource = "main", Media = new MediaSizeCollection { xDim = 21590, yDim = 27940 }, MediaLeftMargin = 318, MediaRightMargin = 318, MediaTopMargin = 318, MediaBottomMargin = 318 }
            };
            if (Inkjet)
            {
                ready.Add(new MediaCollection { MediaSource = "photo", Media = new MediaSizeCollection { xDim = 10160, yDim = 15240 } });
            }
            if (RollWidth > 0)
            {
                ready.Add(new MediaCollection { MediaSource = "main-roll", Media = new MediaSizeCollection { xDim = RollWidth }, MediaLeftMargin = 500, MediaRightMargin = 500 });
            }
            return ready;
        }

        /// <summary>
        /// The IPP status the job's settings get: successful, or the settings the printer cannot print (a
        /// colour mode it has not it replaces with its own).
        /// </summary>
        public ResponseStatusCodes Validate(IIppJobInfo job)
        {
            var supported = (job.Copies >= 1 && job.Copies <= 99)
                && (string.IsNullOrEmpty(job.Sides) || SidesSupported.Contains(job.Sides))
                && (string.IsNullOrEmpty(job.Media) || MediaSizes.Contains(job.Media) || TakesCustom(job.Media));
            return supported ? ResponseStatusCodes.successful : ResponseStatusCodes.client_attributes_or_values_not_supported;
        }

        /// <summary>
        /// A custom size ("..._WxHin") within its custom range.
        /// </summary>
        private bool TakesCustom(string media)
        {
            var size = Inches(media);
            var min = Inches(CustomMin);
            var max = Inches(CustomMax);
            return media.Contains("custom") && size != null && min != null && max != null
                && size.Value.Width >= min.Value.Width && size.Value.Width <= max.Value.Width && size.Value.Height >= min.Value.Height && size.Value.Height <= max.Value.Height;
        }

        private static (float Width, float Height)? Inches(string name)
        {
            var match = Regex.Match(name ?? string.Empty, @"_(\d+(?:\.\d+)?)x(\d+(?:\.\d+)?)in\s*$");
            return match.Success ? (float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture)) : null;
        }

        /// <summary>
        /// A new job of the settings, waiting for its document.
        /// </summary>
        public StandInPrintJob CreateJob(IIppJobInfo job)
        {
            var id = Jobs.Count + 1;
            var created = new StandInPrintJob
            {
                Uri = "/ipp/print/job-" + id,
                JobId = id,
                State = FWJobState.PROCESSING_STOPPED,
                Document = job.DocumentName,
                Copies = job.Copies,
                Sides = job.Sides,
                Media = job.Media,
                MediaSource = job.MediaSource,
                MediaType = job.MediaType,
                ColorMode = ColorModesSupported.Contains(job.PrintColorMode) ? job.PrintColorMode : ColorModesSupported[0],
                Quality = job.PrintQuality,
                PageRange = job.PageRange
            };
            Jobs.Add(created);
            return created;
        }

        /// <summary>
        /// Takes the job's document, a PDF or a picture file, and starts printing its pages (those of the
        /// page range); false for a document it cannot read.
        /// </summary>
        public bool Send(int jobId, string documentPath)
        {
            var job = Jobs.FirstOrDefault(j => j.JobId == jobId && j.State == FWJobState.PROCESSING_STOPPED);
            var pages = PagesOf(documentPath);
            if (job == null || pages == 0)
            {
                return false;
            }
            job.Pages = string.IsNullOrEmpty(job.PageRange) ? pages : IXVEVO.HPDrLib.PrintHelper.GetPagesFromRange(job.PageRange).Count(p => p <= pages);
            job.Page = $"{job.Document}: {job.Pages} pages x {job.Copies}, {job.Sides}, {job.Media}, {job.ColorMode}";
            job.State = FWJobState.PROCESSING;
            job.Sent = DateTime.UtcNow;
            return true;
        }

        private static int PagesOf(string path)
        {
            if (path == null || !File.Exists(path))
            {
                return 0;
            }
            try
            {
                if (Path.GetExtension(path).Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    using (var document = UglyToad.PdfPig.PdfDocument.Open(path))
                    {
                        return document.NumberOfPages;
                    }
                }
                return SkiaSharp.SKBitmap.DecodeBounds(path).Width > 0 ? 1 : 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
