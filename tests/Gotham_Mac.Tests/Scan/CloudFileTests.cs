/*
 * Tests that drive the program through Screen.Run, which plays a script of UI steps and returns
 * everything printed as one string. Splitting that string at "window " leaves each element after
 * the first holding one printed window plus anything printed before the next one. Downloaded and
 * imported files are compared byte for byte with the sample files they came from.
 */
using System;
using System.IO;
using Chimera.Scan;
using Xunit;

namespace Gotham_Mac.Tests.Scan
{
    /// <summary>
    /// Files from the cloud sources, served by the stand-in server from its sample files: printed, kept
    /// among the recent ones, or taken by a scan session.
    /// </summary>
    [Collection("Program")]
    public class CloudFileTests
    {
        /// <summary>
        /// The expected bytes are read from subfolders of this folder, one per cloud source, beside
        /// the test binaries.
        /// </summary>
        private static readonly string Samples = Path.Combine(AppContext.BaseDirectory, "Data", "Cloud");

        [Fact]
        public void FilesAreListedAndDownloadedWhileSignedInAndRefusedOnceSignedOut()
        {
            // The sign-out and the second Open come after the first "show", so their output is
            // still in the same split element.
            var shown = Screen.Run(
                "click Files from the cloud", "choose Sources Google Drive", "click Sign in", "ann.smith@example.com",
                "select Folders 2", "click Open", "select Items 1", "click Download", "show",
                "click Sign out", "click Open", "",
                "choose Sources Dropbox", "click Sign in", "", "show").Split("window ");

            // The asterisk marks the selected row, so "2*" shows that "select Folders 2" picked
            // Letters.
            Assert.Contains("2* Letters", shown[1]);
            Assert.Contains("1* letter.png\n      2  notes.txt", shown[1]);
            // The State label reads "Downloaded <path>", so the local path is the text after that
            // prefix up to the closing quote.
            var downloaded = shown[1].Split("label State \"Downloaded ")[1].Split('"')[0];
            Assert.Equal(File.ReadAllBytes(Path.Combine(Samples, "GoogleDrive", "Letters", "letter.png")), File.ReadAllBytes(downloaded));
            // The refusal lands in shown[1] because it is printed before the next window, after
            // signing out.
            Assert.Contains("The service refused: Response status code does not indicate success: 401 (Unauthorized).", shown[1]);
            // When the other source's sign-in gets an empty entry, the state stays not signed in.
            Assert.Contains("label State \"Not signed in\"", shown[2]);
        }

        [Fact]
        public void APrintedFileIsAmongTheRecentOnesAndPrintsAgainUntilTheyAreDeleted()
        {
            var shown = Screen.Run(
                "click Files from the cloud", "choose Sources Google Drive", "click Sign in", "ann.smith@example.com",
                "select Items 1", "click Download", "click Print",
                "click Home", "click Files from the cloud", "show", "select Recents 1", "click Print", "show",
                "click Home", "click Files from the cloud", "click Delete recents", "show").Split("window ");

            // The first Recents row holds the full path of the kept copy, up to the end of its
            // line.
            var recent = shown[1].Split("table Recents\n      1  ")[1].Split('\n')[0];
            // A printed file is kept under the CloudFiles folder of local storage, not where it
            // was downloaded.
            Assert.Equal(Path.Combine(AppDelegate.FileSystem.GetLocalStorageFolderPath(), "CloudFiles"), Path.GetDirectoryName(recent));
            // Printing from Recents opens the same file, shown by its name in the FileName label.
            Assert.Contains("label FileName \"" + Path.GetFileName(recent) + "\"", shown[2]);
            // Once the recents are deleted, the table has no rows, so the Delete recents button
            // follows the table line directly.
            Assert.Contains("table Recents\n    button \"Delete recents\"", shown[3]);
            // Deleting the recents also removes the kept copy from disk.
            Assert.False(File.Exists(recent));
        }

        [Fact]
        public void AScanSessionTakesAGooglePhotosPhotoToTheDocumentPage()
        {
            var shown = Screen.Run(
                "click Scan", "click Photos from the cloud", "choose Sources Google Photos", "click Sign in", "ann.smith@example.com",
                "select Folders 3", "click Open", "show", "select Items 2", "click Download", "click Import", "show").Split("window ");

            // "3*" marks the third folder as selected, and the items in it are listed unselected.
            Assert.Contains("3* Holiday", shown[1]);
            Assert.Contains("1  beach.png\n      2  hills.png", shown[1]);
            Assert.Contains("label Document \"Photo, turned 0°\"", shown[2]);
            // The document page reads the current page from the shared image manager, so its path
            // is the file the session imported.
            var page = ImageObjectsLocator.GetImageObjectManagerInstance(AppDelegate.FileSystem, AppDelegate.Logger).CurrentObj.Path;
            Assert.Equal(File.ReadAllBytes(Path.Combine(Samples, "GooglePhotos", "Holiday", "hills.png")), File.ReadAllBytes(page));
        }
    }
}
