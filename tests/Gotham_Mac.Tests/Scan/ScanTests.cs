/*
 * Scan tests that drive the scan view model directly, or the whole program through Screen.Run
 * scripts. ScanPage clears the shared page list and builds a view model on the local device. Its
 * title bar records each navigation in _navigated, and Navigated polls that list after a scan. Add
 * writes a drawn bitmap as a PNG and makes it the only page. Marked and Document draw known
 * images, and Snap reduces pixel colours to black, white or red so checks survive compression.
 * Tests in the Program collection run one at a time, since they share the page manager, the
 * selected printer and the settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Chimera.Scan;
using Chimera.Scan.DataModel;
using IXVEVO.ExtensionsVm.ScanCapture;
using IXVEVO.ExtensionsVm.ScanCapture.DataClasses;
using IXVEVO.ExtensionsVm.ScanCapture.ViewModels;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Pepper.OSX;
using Scan;
using SkiaSharp;
using Xunit;

namespace Gotham_Mac.Tests.Scan
{
    /// <summary>
    /// Scanning from the network printer's stand-in scanner, importing, and the pages' document
    /// detection, classification, turning, cropping and saving.
    /// </summary>
    [Collection("Program")]
    public class ScanTests
    {
        /// <summary>
        /// Entries exactly as the Printers chooser lists them, used with "choose Printers".
        /// </summary>
        private const string NetworkPrinter = "IXVEVO Velvo Works 900 [127.0.0.1]";
        private const string UsbPrinter = "IXVEVO LaserVelvo 110 [usb://IXVEVO/LaserVelvo%20110?serial=VNB3K04512]";
        /// <summary>
        /// The visited-page key for the import tip. It is deleted after the import test so that the
        /// tip shows once again on the next run.
        /// </summary>
        private const string ImportTip = "AppLevel/FirstDocCaptureImportLaunchComplete/Visit";

        /// <summary>
        /// xUnit builds a new instance for each test, so this list starts empty in every test.
        /// </summary>
        private readonly List<PageId> _navigated = new List<PageId>();

        /// <summary>
        /// Looked up from the locator on each access. ScanPage and Add clear it, so no page
        /// survives from an earlier test.
        /// </summary>
        private static ImageObjectManager Pages => ImageObjectsLocator.GetImageObjectManagerInstance(AppDelegate.FileSystem, AppDelegate.Logger);

        [Fact]
        public async Task AFlatbedScanIsWrittenToTheScanCacheThenGoesToTheDocumentPage()
        {
            var vm = ScanPage();
            vm.IsFlatBed = true;

            // Not awaited until after the settings are set, because the source and resolution are
            // read when the scan starts.
            Assert.True(await vm.StartScan(false));

            Assert.Equal(1, vm.ScanCount);
            // Scans are written to the .hpscan folder under local storage before they are handed
            // to the page manager.
            Assert.Equal(Path.Combine(AppDelegate.FileSystem.GetLocalStorageFolderPath(), ".hpscan"), Path.GetDirectoryName(vm.CurrentItem.Path));
            Assert.Equal((2550, 3507), Size(vm.CurrentItem.Path));
            // The page manager's current page has the scanned item's height, which shows that the
            // scan was handed on.
            Assert.Equal(vm.CurrentItem.Height, Pages.CurrentObj.Height);
            // One scanned page goes to DocExtract, while the two-sheet feeder scan below goes to
            // ScanResults.
            Assert.Equal(new[] { PageId.DocExtract }, await Navigated());
            vm.CloseSession();
        }

        [Fact]
        public async Task AFeederScanGivesAPageASheetThenGoesToTheResults()
        {
            var vm = ScanPage();
            // Source 0 together with a resolution of 75 gives the two pages checked below.
            vm.SettingsViewModel.UserSourceSelection = 0;
            vm.SettingsViewModel.Settings.Resolution = 75;

            Assert.True(await vm.StartScan(false));

            Assert.Equal(2, vm.ScanCount);
            Assert.Equal(2, Pages.Count);
            Assert.Equal((638, 825), Size(Pages.Images[1].Path));
            Assert.Equal(new[] { PageId.ScanResults }, await Navigated());
            vm.CloseSession();
        }

        [Fact]
        public async Task ACancelledScanStopsBeforeItsNextPageAndWaitsForTheUser()
        {
            var vm = ScanPage();
            vm.SettingsViewModel.UserSourceSelection = 0;

            // The scan is started without awaiting, so the cancel arrives while it is still
            // running.
            var scan = vm.StartScan(false);
            await vm.CancelScan();
            await scan;

            Assert.Equal(0, vm.ScanCount);
            Assert.True(vm.ScanErrorEncountered);
            // The status stays InProgress with the error flag set until AcknowledgeStatus is
            // called.
            Assert.Equal(ScanStatus.InProgress, vm.Status);
            await vm.AcknowledgeStatus();
            // No navigation follows a cancel; Navigated waits its full three seconds and returns
            // the empty list.
            Assert.Empty(await Navigated());
            vm.CloseSession();
        }

        [Fact]
        public void AFlatbedScanIsTurnedStraightenedAndSaved()
        {
            var saved = Path.Combine(TestEnvironment.DataHome, "saved", "scan.jpg");
            // Creates the folder that the save step writes into.
            Directory.CreateDirectory(Path.GetDirectoryName(saved));

            var shown = Screen.Run("choose Printers " + NetworkPrinter, "click Scan", "click Scan", "click Scan", "show", "click Done", "show", "click Save", saved, "show").Split("window ");

            Assert.Contains("label Document \"GeneralDocument, turned 180°\"", shown[1]);
            // The detected corners are in scan pixels and go clockwise from top left.
            Assert.Contains("label Corners \"Corners: (573, 729), (2366, 729), (2368, 3279), (571, 3278)\"", shown[1]);
            Assert.Matches("1  1\\. \\S+\\.jpg 1798 x 2551", shown[2]);
            Assert.Contains("label Saved \"Saved " + saved, shown[3]);
            using (var page = SKBitmap.Decode(saved))
            {
                // The page is cut out of the lid and upright: its title line is at the top.
                Assert.Equal(SKColors.White, Snap(page.GetPixel(5, 5)));
                // Snap lets the check pass despite JPEG noise; the pixel sits on the title line,
                // near the top once the page is turned 180° and cut out.
                Assert.Equal(SKColors.Black, Snap(page.GetPixel(600, 213)));
            }
        }

        [Fact]
        public void APrinterThatCannotScanOffersNoScan()
        {
            // The chosen printer persists in the shared program, so the finally block puts the
            // network printer back for later tests.
            try
            {
                var shown = Screen.Run("choose Printers " + UsbPrinter, "click Scan", "show", "click Scan");

                // The output is not split here, so the checks search every window printed.
                Assert.Contains("button \"Scan\" (disabled)", shown);
                Assert.Contains("button \"Import\"\n", shown);
                Assert.Contains("? Scan is disabled", shown);
            }
            finally
            {
                Screen.Run("choose Printers " + NetworkPrinter);
            }
        }

        [Fact]
        public async Task APageIsTurnedAClockwiseQuarterAndCropped()
        {
            var page = await Add(Marked(200, 100));

            // Turning a quarter clockwise swaps 200 x 100 to 100 x 200 and moves the red 20 x 20
            // square from the top left to the top right, so pixel (95, 5) is red.
            await Pages.CropOrRotate(page, 90, new Bounds());
            Assert.Equal((100, 200), (page.Width, page.Height));
            using (var turned = SKBitmap.Decode(page.Path))
            {
                Assert.Equal(SKColors.Red, Snap(turned.GetPixel(95, 5)));
            }

            // The bounds count from the bottom left: the top 50 rows of the right half.
            await Pages.CropOrRotate(page, 0, new Bounds { X = 50, Y = 150, Width = 50, Height = 50 });
            // After the turn, red covers x 80–100 and y 0–20. The crop keeps x 50–100 and rows
            // 0–50 counted from the top, so red lands at x 30–50, y 0–20: (45, 5) is red and (5,
            // 45) is white.
            Assert.Equal((50, 50), (page.Width, page.Height));
            using (var cropped = SKBitmap.Decode(page.Path))
            {
                Assert.Equal(SKColors.Red, Snap(cropped.GetPixel(45, 5)));
                Assert.Equal(SKColors.White, Snap(cropped.GetPixel(5, 45)));
            }
        }

        [Fact]
        public async Task ASidewaysDocumentIsClassifiedAndTurnedUpright()
        {
            using (var upright = Document(400, 520))
            {
                // Width and height are swapped so the page fits on its side.
                var sideways = new SKBitmap(upright.Height, upright.Width);
                using (var canvas = new SKCanvas(sideways))
                {
                    // Rotating 90° about the origin sends x to y and y to −x, so the canvas is
                    // first shifted right by the new width, which keeps the turned page inside the
                    // bitmap.
                    canvas.Translate(sideways.Width, 0);
                    canvas.RotateDegrees(90);
                    canvas.DrawBitmap(upright, 0, 0);
                }
                var page = await Add(sideways);

                // Prepare classifies the current page and turns it upright, rewriting its size.
                await new DocExtractViewController(Pages, AppDelegate.FileSystem, new ScanCaptureNavParms(CurrentFlowEnum.Import)).Prepare();

                Assert.Equal("GeneralDocument", PepperTools.DocumentType);
                // The page was drawn a quarter clockwise, so the reported angle is 270 and the
                // size returns to 400 x 520.
                Assert.Equal(270, PepperTools.DocOrientationAngle);
                Assert.Equal((400, 520), (page.Width, page.Height));
            }
        }

        [Fact]
        public async Task AnImageThatCannotBeReadIsNotClassifiedAndTheCallerGoesOn()
        {
            var path = Path.Combine(TestEnvironment.DataHome, "unreadable.jpg");
            // Text under a .jpg name, so decoding the image fails.
            File.WriteAllText(path, "not an image");

            var classified = PepperTools.AutoEnhancement(await AppDelegate.FileSystem.GetFileFromPathAsync(path), AppDelegate.Logger);

            // WhenAny with a 10-second delay proves the task finishes rather than hangs; the
            // result is then false.
            Assert.Same(classified, await Task.WhenAny(classified, Task.Delay(TimeSpan.FromSeconds(10))));
            Assert.False(await classified);
        }

        [Fact]
        public async Task ImportShowsItsTipOnceThenFindsThePageInAPhotoAndStraightensIt()
        {
            var photo = Path.Combine(TestEnvironment.DataHome, "photo.png");
            using (var page = Document(300, 390))
            using (var table = new SKBitmap(380, 440))
            using (var canvas = new SKCanvas(table))
            {
                canvas.Clear(new SKColor(70, 55, 40));
                // Shifts the origin to the centre of the 380 x 440 table and tilts it 6°. Drawing
                // at (−150, −195), half of 300 x 390, centres the page on that point.
                canvas.Translate(190, 220);
                canvas.RotateDegrees(6);
                canvas.DrawBitmap(page, -150, -195);
                File.WriteAllBytes(photo, table.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            }
            try
            {
                // The first Import shows the tip sheet, which is cancelled; the second Import
                // takes the photo's path.
                var shown = Screen.Run("click Scan", "click Import", "show", "click OnCancel_Click", "click Import", photo, "show", "click Done", "show");

                // Only one sheet appears across both imports, so the tip shows once.
                Assert.Single(Regex.Matches(shown, "sheet over"));
                Assert.Contains("field IntroTextView \"Import photos and documents from your Mac to edit, save, or print.\"", shown);
                var pages = shown.Split("window ");
                // ^2 is the window before the last, the document page; ^1 is the results list.
                Assert.Contains("label Document \"GeneralDocument, turned 0°\"", pages[^2]);
                // The ranges allow a few pixels of error when the 300 x 390 page is cut out of the
                // table.
                Assert.Matches("1  1\\. \\S+\\.jpg (29\\d|30\\d) x (38\\d|39\\d)", pages[^1]);
            }
            finally
            {
                await AppDelegate.AppSettings.DeleteAppSetting(IXVEVO.Jarvis.Storage.AppSettings.VisitedPagesFile, ImportTip);
            }
        }

        private MacScanViewModel ScanPage()
        {
            Pages.Clear();
            // First throws if no user device has that address.
            var device = AppDelegate.DeviceManager.AppUserDevices.First(d => d.IpAddress == "127.0.0.1");
            var titleBar = new MacShellTitleBar();
            // Every page the view model navigates to through the title bar is recorded here for
            // Navigated.
            titleBar.NavigationEvent += (s, e) => _navigated.Add(e.Page);
            var vm = new MacScanViewModel(device, new BackgroundTaskHelper(), AppDelegate.FileSystem, AppDelegate.ConnectionHelper, AppDelegate.AppSettings, "HPSmartSettings.xml", "1.0", AppDelegate.Logger)
            {
                SettingsViewModel = new ScanSettingViewModel(),
                SourceViewModel = new ChooseSourceViewModel("1.0", AppDelegate.AppSettings, AppDelegate.SystemUtilities)
            };
            // Init hooks the view model to the title bar, which is needed before StartScan so that
            // its navigation is recorded.
            vm.Init(titleBar);
            return vm;
        }

        /// <summary>
        /// The pages navigated to once the scan's completion has been handled.
        /// </summary>
        private async Task<List<PageId>> Navigated()
        {
            // Polls every 100 ms, for at most about three seconds, and stops as soon as one page
            // has been recorded.
            for (var i = 0; i < 30 && _navigated.Count == 0; i++)
            {
                await Task.Delay(100);
            }
            return _navigated;
        }

        private static async Task<CapturedImage> Add(SKBitmap bitmap)
        {
            // The GUID in N format gives 32 hex digits without hyphens, so every call writes a new
            // file.
            var path = Path.Combine(TestEnvironment.DataHome, Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(path, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            Pages.Clear();
            // Clearing first makes the added image the only page and the current one.
            await Pages.Add(new CapturedImage(path, bitmap.Width, bitmap.Height, 72), true);
            return Pages.CurrentObj;
        }

        // White with a red square at the top left.
        private static SKBitmap Marked(int width, int height)
        {
            var bitmap = new SKBitmap(width, height);
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.White);
                canvas.DrawRect(0, 0, 20, 20, new SKPaint { Color = SKColors.Red });
            }
            return bitmap;
        }

        // A white page with a title and lines of words from the left margin to ragged ends.
        private static SKBitmap Document(int width, int height)
        {
            var page = new SKBitmap(width, height);
            // A fixed seed gives the same line lengths on every run, so detection results are the
            // same each time.
            var random = new Random(3);
            using (var canvas = new SKCanvas(page))
            using (var ink = new SKPaint { Color = new SKColor(25, 25, 30) })
            {
                canvas.Clear(SKColors.White);
                // Title bar: a 400-wide page gets a rectangle 200 wide and 8 tall at (44, 52) for
                // a height of 520.
                canvas.DrawRect(width / 9, height / 10, width / 2, 8, ink);
                for (var y = height / 10 + 30; y < height - height / 10; y += 20)
                {
                    canvas.DrawRect(width / 9, y, random.Next(width / 3, width * 7 / 9), 4, ink);
                }
            }
            return page;
        }

        private static (int, int) Size(string path)
        {
            // DecodeBounds reads only the header, so the size comes without decoding the pixels.
            var info = SKBitmap.DecodeBounds(path);
            return (info.Width, info.Height);
        }

        // The colour as black, white or red, whichever it is nearest.
        private static SKColor Snap(SKColor colour)
        {
            // Uses the sum of RGB differences, and ties go to the earlier entry. For (200, 40,
            // 40): red 135, black 280, white 485, so red wins.
            return new[] { SKColors.Black, SKColors.White, SKColors.Red }.OrderBy(c => Math.Abs(c.Red - colour.Red) + Math.Abs(c.Green - colour.Green) + Math.Abs(c.Blue - colour.Blue)).First();
        }
    }
}
