/*
 * Exercises the print page end to end through scripted Screen steps, then checks what reached the
 * printer objects held by StandInDeviceManager. Two files are generated once and shared by every
 * test: a two-page Letter PDF and a 600x400 PNG. Jobs reads a printer's jobs that have a positive
 * id, and Status gives RunWaiting a condition that holds until the page's status label shows a
 * given text. Every test deletes the saved print settings afterwards. Tests that sign in, switch
 * printers, add custom sizes or store remote jobs undo those changes in finally blocks, because
 * all tests share one running program whose default selection is the network printer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gotham_Common;
using IXVEVO.Diagnostics;
using IXVEVO.ExtensionsVm.RemotePrintAC;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;
using IXVEVO.PrintOnTheGo;
using SkiaSharp;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace Gotham_Mac.Tests.Print
{
    /// <summary>
    /// The print page: documents and photos printed with the settings chosen, the page range checked,
    /// a job canceled, the settings kept for the next print, the install prompt for a printer with no
    /// print queue, borderless and private pickup, custom sizes, a locked PDF; remote print through the
    /// cloud, its size limit and its activity list; print on the go; the printer's web page through the
    /// EWS proxy.
    /// </summary>
    [Collection("Program")]
    public class PrintTests
    {
        /// <summary>
        /// Picker entries are the model name followed by an address or a USB URI in brackets, and
        /// this is the text the Printers popup is chosen by; Printer and Jobs take the bare model
        /// name instead.
        /// </summary>
        private const string NetworkPrinter = "IXVEVO Velvo Works 900 [127.0.0.1]";
        private const string UsbPrinter = "IXVEVO LaserVelvo 110 [usb://IXVEVO/LaserVelvo%20110?serial=VNB3K04512]";
        private const string RemotePrinter = "IXVEVO Velvo Pro 8600 [127.0.0.4]";

        /// <summary>
        /// Built on first use and reused by every test: two Letter pages, each carrying "Page n" in
        /// 24-point Helvetica, which is why the page counts below expect 2.
        /// </summary>
        internal static readonly Lazy<string> Pdf = new Lazy<string>(() =>
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            for (var page = 1; page <= 2; page++)
            {
                // PdfPoint coordinates are in PDF points measured from the bottom left corner, so
                // the text sits one inch (72 points) in from the left edge.
                builder.AddPage(PageSize.Letter).AddText("Page " + page, 24, new UglyToad.PdfPig.Core.PdfPoint(72, 700), font);
            }
            // Saved under the test data folder as letter.pdf; the remote print test later searches
            // cloud storage for that file name.
            var path = Path.Combine(TestEnvironment.DataHome, "letter.pdf");
            File.WriteAllBytes(path, builder.Build());
            return path;
        });

        /// <summary>
        /// A plain sky-blue 600x400 PNG, written once to the test data folder.
        /// </summary>
        private static readonly Lazy<string> Photo = new Lazy<string>(() =>
        {
            var path = Path.Combine(TestEnvironment.DataHome, "photo.png");
            using (var bitmap = new SKBitmap(600, 400))
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.SkyBlue);
                // Encoded inside the using block, while the bitmap is still alive.
                File.WriteAllBytes(path, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            }
            return path;
        });

        private static StandInPrinter Printer(string model)
        {
            // Single throws unless exactly one printer has this model, so a missing or duplicated
            // printer fails the test here.
            return ((StandInDeviceManager)AppDelegate.DeviceManager).Printers.Single(p => p.ModelName == model);
        }

        private static List<StandInPrintJob> Jobs(string model)
        {
            // Only jobs with a positive id count, and the tests then call Single() to prove that
            // exactly one job arrived.
            return Printer(model).Jobs.Where(j => j.JobId > 0).ToList();
        }

        /// <summary>
        /// Holds the lines after it back until the page's status reads the text.
        /// </summary>
        internal static Func<bool> Status(string text)
        {
            // Evaluated on every poll; it looks only at the direct subviews of the current page's
            // view for a text field identified as Status with exactly this text, and it yields
            // false while there is no window or page.
            return () => (AppDelegate.MainWindow?.CurrentPage?.View.Subviews.OfType<AppKit.NSTextField>().Any(v => v.Identifier == "Status" && v.StringValue == text)).GetValueOrDefault();
        }

        private static void ForgetSettings()
        {
            // Blocks until the saved print settings file is deleted, so the next test starts from
            // the default choices.
            AppDelegate.AppSettings.DeleteSettingsFile("HPPrintSavedSettings.xml").Wait();
        }

        /// <summary>
        /// Folder under local storage where files sent for remote print are kept per signed-in
        /// account.
        /// </summary>
        private static string CloudStorage => Path.Combine(AppDelegate.FileSystem.GetLocalStorageFolderPath(), "CloudStorage");

        private static void SignOut()
        {
            LogonServiceActive.Instance.Logout();
            var cloudStorage = Path.Combine(AppDelegate.FileSystem.GetLocalStorageFolderPath(), "CloudStorage");
            // Removes the cloud storage folder and everything in it, so later checks that the
            // folder does not exist depend only on their own test.
            if (Directory.Exists(cloudStorage))
            {
                Directory.Delete(cloudStorage, true);
            }
        }

        [Fact]
        public void APdfAndAPhotoPrintWithTheCopiesSidesAndPaperChosen()
        {
            try
            {
                // First job: the USB printer, two copies, two-sided on the long edge; the wait
                // ends when the status reports completion.
                Screen.RunWaiting(null, "choose Printers " + UsbPrinter, "click Print Documents", Pdf.Value, "type Copies 2", "choose Sides 2-sided, long edge", "click Print", Status("Print job completed"));
                var document = Jobs("IXVEVO LaserVelvo 110").Single();
                // Two pages from the PDF and two copies, with Letter as the media since no paper
                // was chosen.
                Assert.Equal((FWJobState.COMPLETED, 2, 2, "two-sided-long-edge", "na_letter_8.5x11in"), (document.State, document.Pages, document.Copies, document.Sides, document.Media));

                // Second job: a photo on the network printer with only the 5x7 paper size chosen.
                Screen.RunWaiting(null, "choose Printers " + NetworkPrinter, "click Print Photos", Photo.Value, "choose Paper 5x7 in", "click Print", Status("Print job completed"));
                var photo = Jobs("IXVEVO Velvo Works 900").Single();
                // The job records glossy photo media even though only the paper size was chosen.
                Assert.Equal((FWJobState.COMPLETED, 1, "na_5x7_5x7in", "photographic-glossy"), (photo.State, photo.Pages, photo.Media, photo.MediaType));
            }
            finally
            {
                // Selects the network printer again, because the other tests print to whatever
                // printer is selected.
                Screen.Run("choose Printers " + NetworkPrinter);
                ForgetSettings();
            }
        }

        [Fact]
        public void APageRangeOutsideTheDocumentOrBackwardsIsRefused()
        {
            // Two refused attempts, page 3 of a two-page document and the backwards range 2-1,
            // each followed by show, so shown[1] and shown[2] hold the screens after each refusal.
            var shown = Screen.Run("click Print Documents", Pdf.Value, "choose Pages Page range", "type PageRange 3", "click Print", "show", "type PageRange 2-1", "click Print", "show").Split("window ");
            Assert.Contains("label PageRangeError \"Type pages of the document, such as 1-3,5; it has 2 pages.\"", shown[1]);
            Assert.Contains("label PageRangeError \"Type pages", shown[2]);
            // Neither attempt reached the printer.
            Assert.Empty(Jobs("IXVEVO Velvo Works 900"));
            ForgetSettings();
        }

        [Fact]
        public void TwoSidesOnAPrinterWithoutADuplexUnitFail()
        {
            // The network printer is the selected printer, and the two-sided request is reported
            // as a failed job rather than being sent.
            var shown = Screen.Run("click Print Documents", Pdf.Value, "choose Sides 2-sided, short edge", "click Print", "", "show");
            Assert.Contains("alert [Warning] Print job failed", shown);
            Assert.Contains("button Done", shown);
            Assert.Empty(Jobs("IXVEVO Velvo Works 900"));
            ForgetSettings();
        }

        [Fact]
        public void AJobCanceledWhilePrinting()
        {
            // Cancel is clicked right after Print, while the job is still running; the wait ends
            // on the canceled status text.
            var shown = Screen.RunWaiting(null, "click Print Documents", Pdf.Value, "click Print", "click Cancel", Status("The print job was canceled."), "show");
            Assert.Contains("button Done", shown);
            Assert.Equal(FWJobState.Canceled, Jobs("IXVEVO Velvo Works 900").Single().State);
            ForgetSettings();
        }

        [Fact]
        public void TheLastSettingsAreKeptForTheNextPrint()
        {
            try
            {
                // The first print uses A4 and black and white, and the job's color mode shows
                // monochrome.
                Screen.RunWaiting(null, "click Print Documents", Pdf.Value, "choose Paper A4", "choose Color Black and white", "click Print", Status("Print job completed"));
                Assert.Equal("monochrome", Jobs("IXVEVO Velvo Works 900").Single().ColorMode);

                // A fresh print page opens with both earlier choices preselected, the asterisk
                // marking the selected item.
                var next = Screen.Run("click Print Documents", Pdf.Value, "show");
                Assert.Contains("[*A4]", next);
                Assert.Contains("[*Black and white]", next);
            }
            finally
            {
                ForgetSettings();
            }
        }

        [Fact]
        public void APrinterWithoutAPrintQueueAsksToInstallOneFirst()
        {
            // Clears the system devices both on the selected device's discovery and on the printer
            // object, so the page finds no print queue; Run executes this before the steps.
            Action noQueue = () =>
            {
                BaseViewController.SelectedDevice.Device.DeviceModel.Discovery.SystemDevices.Clear();
                Printer("IXVEVO Velvo Works 900").SystemDevices.Clear();
            };
            // First round: Continue declines the install, the job is not sent, and the page
            // returns to the print documents view.
            var canceled = Screen.Run(noQueue, "click Print Documents", Pdf.Value, "click Print", "show", "click OnContinue_Click", "show").Split("window ");
            Assert.Contains("button InstallButton \"Install Now\"", canceled[1]);
            Assert.Contains("button PrintDocuments", canceled[2]);
            Assert.Empty(Jobs("IXVEVO Velvo Works 900"));

            // Second round: installing the queue lets the job print.
            Screen.RunWaiting(noQueue, "click Print Documents", Pdf.Value, "click Print", "click OnInstall_Click", Status("Print job completed"));
            Assert.Equal(FWJobState.COMPLETED, Jobs("IXVEVO Velvo Works 900").Single().State);
            // The install wrote the model into the queues file; deleting that entry keeps it out
            // of later tests.
            Assert.Contains("IXVEVO Velvo Works 900", File.ReadAllLines(StandInPrintQueues.QueuesFile));
            StandInPrintQueues.Delete("IXVEVO Velvo Works 900");
            ForgetSettings();
        }

        [Fact]
        public void ARemotePrinterIsListedWhileItsOwnerIsSignedInAndPrintsThroughTheCloud()
        {
            // Path of the stored remote job list, deleted in finally so this test's job does not
            // show up in the activity list test.
            var jobsFile = Path.Combine(AppDelegate.FileSystem.GetLocalStorageFolderPath(), new ConnectedRemoteJobStorage().StorageFileName);
            try
            {
                // shown[1] is the home screen before sign-in, shown[2] the activity list with job
                // 1 selected, shown[3] the list after Clear, and shown[4] home after sign-out.
                var shown = Screen.RunWaiting(null, "show", "click Sign in", "ann.smith@example.com", "choose Printers " + RemotePrinter, "click Print Documents", Pdf.Value,
                    "click Print", Status("Print job completed"), "click Print activity", "select Jobs 1", "show", "click Clear", "show", "click Sign out", "click Home", "show").Split("window ");

                // The remote printer is only listed while its owner is signed in.
                Assert.DoesNotContain(RemotePrinter, shown[1]);
                Assert.Equal(2, Jobs("IXVEVO Velvo Pro 8600").Single().Pages);
                // The document was uploaded into the signed-in account's folder in cloud storage.
                Assert.NotEmpty(Directory.GetFiles(Path.Combine(AppDelegate.FileSystem.GetLocalStorageFolderPath(), "CloudStorage", "ann.smith@example.com"), "letter.pdf", SearchOption.AllDirectories));
                Assert.Contains("1* Job Printed: letter.pdf printed successfully.", shown[2]);
                Assert.Contains("label NoJobs \"No Print Activity\"", shown[3]);
                Assert.DoesNotContain(RemotePrinter, shown[4]);
            }
            finally
            {
                SignOut();
                File.Delete(jobsFile);
                ForgetSettings();
            }
        }

        [Fact]
        public void BorderlessOnPaperThePrinterPrintsOnlyWithBordersIsAConflict()
        {
            try
            {
                // The first Print, with borderless on the default paper type, stops with the
                // conflict message; after glossy photo paper is chosen the job prints.
                var shown = Screen.RunWaiting(null, "click Sign in", "ann.smith@example.com", "click Print Documents", Pdf.Value, "choose Borderless Borderless", "click Print", "show",
                    "choose PaperType Glossy photo paper", "click Print", Status("Print job completed"), "click Sign out");
                Assert.Contains("label Status \"The selected settings conflict. Change the settings and try again.\"", shown);
                Assert.Equal("photographic-glossy", Jobs("IXVEVO Velvo Works 900").Single().MediaType);
            }
            finally
            {
                SignOut();
                ForgetSettings();
            }
        }

        [Fact]
        public void PrivatePickupOffPrintsStraightToThePrinter()
        {
            try
            {
                var shown = Screen.RunWaiting(null, "click Sign in", "ann.smith@example.com", "click Print Documents", Pdf.Value, "show", "choose PrivatePickup Private pickup off",
                    "click Print", Status("Print job completed"), "click Sign out");
                // For a signed-in user private pickup starts out on.
                Assert.Contains("popup PrivatePickup \"[*Private pickup on] [Private pickup off]\"", shown);
                Assert.Equal(FWJobState.COMPLETED, Jobs("IXVEVO Velvo Works 900").Single().State);
                // With private pickup off nothing was uploaded, so no cloud storage folder exists.
                Assert.False(Directory.Exists(CloudStorage));
            }
            finally
            {
                SignOut();
                ForgetSettings();
            }
        }

        [Fact]
        public void ACustomSizeAddedPrintsAndIsOfferedAgainUntilDeleted()
        {
            try
            {
                // A width of 30 is refused, then an 8 by 10 size is added and printed, and on a
                // new print page that size is chosen and deleted.
                var shown = Screen.RunWaiting(null, "click Sign in", "ann.smith@example.com", "choose Printers " + RemotePrinter, "click Print Documents", Pdf.Value,
                    "click CustomSizeLink", "type CustomWidth 30", "show", "type CustomWidth 8", "type CustomHeight 10", "click AddCustomSize", "show", "click Print", Status("Print job completed"),
                    "click Done", "click Print Documents", Pdf.Value, "choose Paper Custom (oe_custom_8x10in)", "click DeleteCustomSize", "show", "click Sign out").Split("window ");
                // Widths are accepted only between 3 and 24.
                Assert.Contains("label CustomWidthError \"Enter a width between 3 and 24.\"", shown[1]);
                Assert.Contains("[*Custom (oe_custom_8x10in)]", shown[2]);
                Assert.Contains("label Preview \"Preview 1963x2540\"", shown[2]);
                Assert.Equal("oe_custom_8x10in", Jobs("IXVEVO Velvo Pro 8600").Single().Media);
                Assert.DoesNotContain("Custom (", shown[3]);
            }
            finally
            {
                SignOut();
                Screen.Run("choose Printers " + NetworkPrinter);
                // Custom sizes persist in CustomMediaSizes.json, so the file is removed to keep
                // the size out of later tests.
                File.Delete(Path.Combine(AppDelegate.FileSystem.GetLocalStorageFolderPath(), "CustomMediaSizes.json"));
                ForgetSettings();
            }
        }

        [Fact]
        public void ALockedPdfPrintsOnceItsPasswordIsTyped()
        {
            // locked.pdf is shipped next to the test assembly, in its Print folder.
            var locked = Path.Combine(AppContext.BaseDirectory, "Print", "locked.pdf");
            // A wrong password shows an error and keeps the job back; the right one lets the
            // one-page document print.
            var shown = Screen.RunWaiting(null, "click Print Documents", locked, "type Password wrong", "show", "type Password secret", "click Print", Status("Print job completed"));
            Assert.Contains("label PasswordError \"The password is not correct.\"", shown);
            Assert.Equal(1, Jobs("IXVEVO Velvo Works 900").Single().Pages);
            ForgetSettings();
        }

        [Fact]
        public void AFileOverTheCloudsLimitIsNotSent()
        {
            // Makes a far larger copy of the PDF: the original bytes, then a comment line of 81 <<
            // 20 = 84,934,656 spaces, then the tail of the file from startxref onward, so the file
            // still ends with a trailer whose offset points into the original bytes.
            var pdf = File.ReadAllBytes(Pdf.Value);
            var big = Path.Combine(TestEnvironment.DataHome, "big.pdf");
            // Only the last 64 bytes are searched; if startxref is not among them LastIndexOf
            // returns -1 and Substring throws.
            var trailer = System.Text.Encoding.ASCII.GetString(pdf, pdf.Length - 64, 64);
            var startxref = trailer.Substring(trailer.LastIndexOf("startxref"));
            using (var file = File.Create(big))
            {
                file.Write(pdf);
                // The percent sign opens a PDF comment, so the padding adds size without adding
                // content.
                file.Write(System.Text.Encoding.ASCII.GetBytes("%" + new string(' ', 81 << 20) + "\n" + startxref));
            }
            try
            {
                var shown = Screen.Run("click Sign in", "ann.smith@example.com", "choose Printers " + RemotePrinter, "click Print Documents", big, "click Print", "", "show", "click Sign out");
                Assert.Contains("The file is too large to print remotely.", shown);
                // After the message the page is back at the print documents view and no job was
                // sent.
                Assert.Contains("button PrintDocuments", shown.Split("window ")[1]);
                Assert.Empty(Jobs("IXVEVO Velvo Pro 8600"));
            }
            finally
            {
                SignOut();
                Screen.Run("choose Printers " + NetworkPrinter);
                File.Delete(big);
                ForgetSettings();
            }
        }

        [Fact]
        public async Task PrintOnTheGoReportsItsJobThroughTheCallback()
        {
            // The device object is shared with the running program, so IsRemotePrinter is set only
            // for this test and reset in finally.
            var device = (DeviceDataContract)AppDelegate.DeviceManager.AppUserDevices.First(d => d.ModelName == "IXVEVO Velvo Works 900");
            var printOnTheGo = new IXVEVO.PrintOnTheGo.PrintOnTheGo(AppDelegate.DeviceManager, AppDelegate.FileSystem, AppDelegate.Logger);
            var settings = new PrintSettings { Media = "na_letter_8.5x11in", Copies = 3, Sides = "one-sided", PrintColorMode = "color" };
            var reported = new List<PrintJobStatus>();
            device.IsRemotePrinter = true;
            try
            {
                // Before sign-in the submit returns false; after sign-in it returns true, and each
                // call reports through the callback.
                Assert.False(await printOnTheGo.SubmitJob(device, Pdf.Value, settings, reported.Add, CancellationToken.None));
                ((LogonService)LogonServiceActive.Instance).SignInTestUser("Ann", "Smith", "ann.smith@example.com");
                Assert.True(await printOnTheGo.SubmitJob(device, Pdf.Value, settings, reported.Add, CancellationToken.None));

                // The callbacks arrive in call order: invalid user first, success second.
                Assert.Equal(new[] { JobStatus.InvalidUser, JobStatus.Success }, reported.Select(r => r.Status));
                // The second callback's job id identifies the printer's job: three copies of the
                // two-page PDF.
                var job = Jobs("IXVEVO Velvo Works 900").Single(j => j.JobId == reported[1].JobID);
                Assert.Equal((3, 2), (job.Copies, job.Pages));
            }
            finally
            {
                device.IsRemotePrinter = false;
                SignOut();
            }
        }

        [Fact]
        public void TheActivityListShowsTheStoredRemoteJobs()
        {
            var storage = new ConnectedRemoteJobStorage();
            var jobsFile = Path.Combine(AppDelegate.FileSystem.GetLocalStorageFolderPath(), storage.StorageFileName);
            // One entry started nine days ago; the other two keep the default start time.
            storage.AddEntry(new ConnectedRemoteJob { DocumentName = "old.pdf", StatusID = 30004, StartTime = DateTime.Now.AddDays(-9) });
            storage.AddEntry(new ConnectedRemoteJob { DocumentName = "report.pdf", StatusID = 30004, PrinterMakeModel = "IXVEVO Velvo Works 900" });
            storage.AddEntry(new ConnectedRemoteJob { DocumentName = "locked.pdf", StatusID = 30006 });
            try
            {
                storage.Save(AppDelegate.FileSystem).Wait();
                // shown[1] is the activity list, and shown[2] the job detail after selecting job
                // 1, which offers Clear but not CancelJob.
                var shown = Screen.Run("click Print activity", "show", "select Jobs 1", "show").Split("window ");
                Assert.Contains("Job Printed: report.pdf printed successfully.", shown[1]);
                Assert.Contains("locked.pdf", shown[1]);
                Assert.Contains("button Clear", shown[2]);
                Assert.DoesNotContain("button CancelJob", shown[2]);

                // Returns true after removing the nine-day-old entry, leaving the other two in the
                // order they were added.
                Assert.True(storage.RemoveExpiredJobs());
                Assert.Equal(new[] { "report.pdf", "locked.pdf" }, storage.Entries.Select(e => e.DocumentName));
            }
            finally
            {
                File.Delete(jobsFile);
            }
        }

        [Fact]
        public void ThePrintersWebPageComesThroughTheEwsProxy()
        {
            // The page loads through the EWS proxy at localhost:15698, and Information opens
            // info.htm through the same proxy.
            var shown = Screen.Run("click Printer's web page", "show", "click Information", "show").Split("window ");
            Assert.Contains("web PrinterWebPage \"http://localhost:15698/ | Printer web page home\"", shown[1]);
            Assert.Contains("web PrinterWebPage \"http://localhost:15698/info.htm | Printer web page info.htm\"", shown[2]);
        }
    }
}
