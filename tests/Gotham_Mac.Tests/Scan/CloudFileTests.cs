using System;
using System.IO;
using Xunit;

namespace Gotham_Mac.Tests.Scan
{
    /// <summary>
    /// Files from the cloud sources, served by the stand-in server from its sample files.
    /// </summary>
    [Collection("Program")]
    public class CloudFileTests
    {
        private static readonly string Samples = Path.Combine(AppContext.BaseDirectory, "Data", "Cloud");

        [Fact]
        public void FilesAreListedAndDownloadedWhileSignedInAndRefusedOnceSignedOut()
        {
            var shown = Screen.Run(
                "click Files from the cloud", "choose Sources Google Drive", "click Sign in", "ann.smith@example.com",
                "select Folders 2", "click Open", "select Items 1", "click Download", "show",
                "click Sign out", "click Open", "",
                "choose Sources Dropbox", "click Sign in", "", "show").Split("window ");

            Assert.Contains("2* Letters", shown[1]);
            Assert.Contains("1* letter.png\n      2  notes.txt", shown[1]);
            var downloaded = shown[1].Split("label State \"Downloaded ")[1].Split('"')[0];
            Assert.Equal(File.ReadAllBytes(Path.Combine(Samples, "GoogleDrive", "Letters", "letter.png")), File.ReadAllBytes(downloaded));
            Assert.Contains("The service refused: Response status code does not indicate success: 401 (Unauthorized).", shown[1]);
            Assert.Contains("label State \"Not signed in\"", shown[2]);
        }
    }
}
