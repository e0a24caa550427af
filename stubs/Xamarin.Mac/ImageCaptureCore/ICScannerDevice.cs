// Stand-in for macOS ImageCaptureCore: a scanner, one for each printer named in Scanners.json (in the
// program folder) with its flatbed and document feeder. Opening a session selects the flatbed; a scan goes
// on in the background, taking a moment a page, and writes each page as a JPEG (or PNG) file in the
// downloads folder, drawn from the pictures of what lies on the glass or in the feeder at the resolution,
// area, paper size and colours set on the unit; the delegate hears of each file, then of the scan's end,
// on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Foundation;
using SkiaSharp;

namespace ImageCaptureCore
{
    public class ICScannerDevice : ICDevice
    {
        private const int PageTime = 300;
        private const int CancelledCode = -9924;

        private static readonly Lazy<List<ICScannerDevice>> _all = new Lazy<List<ICScannerDevice>>(Load);

        private readonly List<ICScannerFunctionalUnit> _units;
        private readonly float _pictureDpi;
        private CancellationTokenSource _cancel;

        private ICScannerDevice(string name, string uuid, ICBrowsedDeviceType location, List<ICScannerFunctionalUnit> units, float pictureDpi)
            : base(name, uuid, location)
        {
            _units = units;
            _pictureDpi = pictureDpi;
        }

        public NSNumber[] AvailableFunctionalUnitTypes => _units.Select(u => new NSNumber((long)u.Type)).ToArray();

        public ICScannerFunctionalUnit SelectedFunctionalUnit { get; private set; }

        /// <summary>
        /// Stored but never read: pages are always written as files and reported through
        /// DidScanToUrl, whereas a real scanner set to memory-based transfer hands over band data
        /// instead.
        /// </summary>
        public ICScannerTransferMode TransferMode { get; set; }

        public NSUrl DownloadsDirectory { get; set; }

        public string DocumentName { get; set; }

        public string DocumentUti { get; set; }

        internal static List<ICScannerDevice> All => _all.Value;

        private ICScannerDeviceDelegate ScannerDelegate => Delegate as ICScannerDeviceDelegate;

        /// <summary>
        /// Opens the session, then selects the first functional unit.
        /// </summary>
        public override void RequestOpenSession()
        {
            base.RequestOpenSession();
            RequestSelectFunctionalUnit(_units[0].Type);
            Delegate?.DidBecomeReady(this);
        }

        public void RequestSelectFunctionalUnit(ICScannerFunctionalUnitType type)
        {
            var unit = _units.FirstOrDefault(u => u.Type == type);
            if (unit != null)
            {
                SelectedFunctionalUnit = unit;
            }
            ScannerDelegate?.DidSelectFunctionalUnit(this, SelectedFunctionalUnit, unit == null ? Error(-9929, "The scanner has no such functional unit.") : null);
        }

        public void RequestScan()
        {
            var unit = SelectedFunctionalUnit;
            unit.ScanInProgress = true;
            var cancel = _cancel = new CancellationTokenSource();
            Task.Run(async () =>
            {
                NSError error = null;
                try
                {
                    foreach (var page in Pages(unit))
                    {
                        await Task.Delay(PageTime, cancel.Token);
                        var url = Save(page);
                        NSApplication.MainLoop.Post(() => ScannerDelegate?.DidScanToUrl(this, url));
                    }
                }
                catch (OperationCanceledException)
                {
                    error = Error(CancelledCode, "The scan was cancelled.");
                }
                NSApplication.MainLoop.Post(() =>
                {
                    unit.ScanInProgress = false;
                    ScannerDelegate?.DidCompleteScan(this, error);
                });
            });
        }

        /// <summary>
        /// Scans the flatbed's scan area at the overview resolution into its overview image.
        /// </summary>
        public void RequestOverviewScan()
        {
            var unit = SelectedFunctionalUnit as ICScannerFunctionalUnitFlatbed;
            if (unit == null)
            {
                ScannerDelegate?.DidCompleteOverviewScan(this, Error(-9930, "Only the flatbed can scan an overview."));
                return;
            }
            unit.OverviewScanInProgress = true;
            Task.Run(() =>
            {
                var overview = new CGImage(Glass(unit, unit.OverviewResolution));
                NSApplication.MainLoop.Post(() =>
                {
                    unit.OverviewImage = overview;
                    unit.OverviewScanInProgress = false;
                    ScannerDelegate?.DidCompleteOverviewScan(this, null);
                });
            });
        }

        /// <summary>
        /// Stops the scan going on before its next page.
        /// </summary>
        public void CancelScan()
        {
            _cancel?.Cancel();
        }

        private static NSError Error(nint code, string description)
        {
            return new NSError(new NSString("com.apple.ImageCaptureCore"), code, NSDictionary.FromObjectsAndKeys(new object[] { description }, new object[] { "NSLocalizedDescription" }));
        }

        /// <summary>
        /// The pages of a scan of the unit, each drawn when its turn comes.
        /// </summary>
        private IEnumerable<Func<SKBitmap>> Pages(ICScannerFunctionalUnit unit)
        {
            if (unit is ICScannerFunctionalUnitFlatbed flatbed)
            {
                return new Func<SKBitmap>[] { () => Glass(flatbed, unit.Resolution) };
            }
            var feeder = (ICScannerFunctionalUnitDocumentFeeder)unit;
            var sides = feeder.Sheets.SelectMany(sheet => feeder.DuplexScanningEnabled ? new[] { sheet[0], sheet.ElementAtOrDefault(1) } : new[] { sheet[0] });
            return sides.Select(side => (Func<SKBitmap>)(() => Sheet(feeder, side))).ToList();
        }

        /// <summary>
        /// The scan area of the glass at the resolution.
        /// </summary>
        private SKBitmap Glass(ICScannerFunctionalUnitFlatbed unit, nuint resolution)
        {
            var area = unit.ScanArea;
            using (var glass = SKBitmap.Decode(Path.Combine(AppContext.BaseDirectory, "ImageCaptureCore", unit.Glass)))
            using (var part = new SKBitmap())
            {
                var scale = glass.Width / (float)unit.PhysicalSize.Width;
                var source = SKRectI.Round(SKRect.Create((float)area.X * scale, (float)area.Y * scale, (float)area.Width * scale, (float)area.Height * scale));
                source.Intersect(SKRectI.Create(glass.Width, glass.Height));
                glass.ExtractSubset(part, source);
                return Colours(unit, part.Resize(PixelSize(area.Size, resolution), new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear)));
            }
        }

        /// <summary>
        /// One side of a sheet at the resolution, on paper of the feeder's document type (the sheet's own
        /// size by default); a side with no picture is blank.
        /// </summary>
        private SKBitmap Sheet(ICScannerFunctionalUnitDocumentFeeder unit, string side)
        {
            using (var picture = side == null ? null : SKBitmap.Decode(Path.Combine(AppContext.BaseDirectory, "ImageCaptureCore", side)))
            {
                var own = picture == null ? unit.PhysicalSize : new CGSize(picture.Width / _pictureDpi, picture.Height / _pictureDpi);
                var page = new SKBitmap(PixelSize(PaperSize(unit.DocumentType) ?? own, unit.Resolution));
                page.Erase(SKColors.White);
                if (picture != null)
                {
                    using (var canvas = new SKCanvas(page))
                    {
                        var scale = unit.Resolution / _pictureDpi;
                        canvas.DrawImage(SKImage.FromBitmap(picture), SKRect.Create(picture.Width * scale, picture.Height * scale), new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear));
                    }
                }
                return Colours(unit, page);
            }
        }

        private static SKImageInfo PixelSize(CGSize inches, nuint resolution)
        {
            return new SKImageInfo((int)Math.Round(inches.Width * resolution), (int)Math.Round(inches.Height * resolution));
        }

        private static CGSize? PaperSize(ICScannerDocumentType type)
        {
            switch (type)
            {
                case ICScannerDocumentType.USLetter: return new CGSize(8.5, 11);
                case ICScannerDocumentType.A4: return new CGSize(8.27, 11.69);
                case ICScannerDocumentType.USLegal: return new CGSize(8.5, 14);
                case ICScannerDocumentType.FourR: return new CGSize(4, 6);
                case ICScannerDocumentType.FiveR: return new CGSize(5, 7);
                default: return null;
            }
        }

        /// <summary>
        /// The page in grey where the unit scans grey.
        /// </summary>
        private static SKBitmap Colours(ICScannerFunctionalUnit unit, SKBitmap page)
        {
            if (unit.PixelDataType != ICScannerPixelDataType.Gray)
            {
                return page;
            }
            var grey = new SKBitmap(page.Width, page.Height);
            using (var canvas = new SKCanvas(grey))
            using (var paint = new SKPaint { ColorFilter = SKColorFilter.CreateColorMatrix(new float[] { 0.299f, 0.587f, 0.114f, 0, 0, 0.299f, 0.587f, 0.114f, 0, 0, 0.299f, 0.587f, 0.114f, 0, 0, 0, 0, 0, 1, 0 }) })
            {
                canvas.DrawBitmap(page, 0, 0, paint);
            }
            page.Dispose();
            return grey;
        }

        /// <summary>
        /// Writes the page as the next free "DocumentName-N" file of the downloads folder.
        /// </summary>
        private NSUrl Save(Func<SKBitmap> draw)
        {
            // Only the JPEG type is recognised, and any other document type gives a PNG file here,
            // while a real scanner writes the type it was asked for.
            var jpeg = DocumentUti == MobileCoreServices.UTType.JPEG;
            string path;
            var n = 1;
            while (File.Exists(path = Path.Combine(DownloadsDirectory.Path, $"{DocumentName}-{n}{(jpeg ? ".jpg" : ".png")}")))
            {
                n++;
            }
            using (var page = draw())
            using (var data = page.Encode(jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, 90))
            {
                File.WriteAllBytes(path, data.ToArray());
            }
            return new NSUrl(path, false);
        }

        private static List<ICScannerDevice> Load()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "ImageCaptureCore", "Scanners.json");
            var scanners = new List<ICScannerDevice>();
            if (!File.Exists(path))
            {
                return scanners;
            }
            using (var json = JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (var s in json.RootElement.GetProperty("scanners").EnumerateArray())
                {
                    var resolutions = NSIndexSet.FromArray(s.GetProperty("resolutions").EnumerateArray().Select(r => (nuint)r.GetInt32()).ToArray());
                    var units = new List<ICScannerFunctionalUnit>();
                    if (s.TryGetProperty("flatbed", out var f))
                    {
                        units.Add(new ICScannerFunctionalUnitFlatbed(new CGSize(f.GetProperty("width").GetDouble(), f.GetProperty("height").GetDouble()), resolutions, DocumentTypes(f), f.GetProperty("glass").GetString()));
                    }
                    if (s.TryGetProperty("feeder", out var d))
                    {
                        var sheets = d.GetProperty("sheets").EnumerateArray().Select(sheet => sheet.EnumerateArray().Select(side => side.GetString()).ToArray()).ToList();
                        units.Add(new ICScannerFunctionalUnitDocumentFeeder(new CGSize(d.GetProperty("width").GetDouble(), d.GetProperty("height").GetDouble()), resolutions, DocumentTypes(d), d.GetProperty("duplex").GetBoolean(), sheets));
                    }
                    var location = Enum.Parse<ICBrowsedDeviceType>(s.GetProperty("location").GetString());
                    scanners.Add(new ICScannerDevice(s.GetProperty("name").GetString(), s.GetProperty("uuid").GetString(), location, units, s.GetProperty("pictureDpi").GetSingle()));
                }
            }
            return scanners;
        }

        private static NSIndexSet DocumentTypes(JsonElement unit)
        {
            return NSIndexSet.FromArray(unit.GetProperty("documentTypes").EnumerateArray().Select(t => (nuint)(ulong)Enum.Parse<ICScannerDocumentType>(t.GetString())).ToArray());
        }
    }
}
