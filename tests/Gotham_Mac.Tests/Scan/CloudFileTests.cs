using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using HPCloudPhotos.PCL;
using IXVEVO.ExtensionsVm.Conventions;
using Newtonsoft.Json.Linq;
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

        [Fact]
        public async Task PhotosAreListedByAlbumAPageAtATimeAndDownloaded()
        {
            var google = new HP_Google(HP_Google.Platform.Photos);
            Assert.Null(await google.GetUserProfileAsync());
            await Assert.ThrowsAsync<HttpRequestException>(() => google.GetContainersAsync(10));

            Assert.True(await google.HandleRedirectAuthentication("http://127.0.0.1/signed-in#access_token=" + await Token("bob@example.com")));
            var albums = await google.GetContainersAsync(10);
            var holiday = await google.GetItemsAsync(1, albums.Single(a => a.Name == "Holiday"));
            Assert.True(google.MoreItems);
            holiday.AddRange(await google.GetMoreItemsAsync());

            Assert.Equal("bob@example.com", (await google.GetUserProfileAsync()).UserEmail);
            Assert.Equal(new[] { "Garden", "Holiday" }, albums.Select(a => a.Name));
            Assert.Equal(new[] { "beach.png", "hills.png" }, holiday.Select(p => p.Name));
            Assert.False(google.MoreItems);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Samples, "GooglePhotos", "Holiday", "hills.png")), await google.DownloadItemAsync(holiday[1]));
        }

        private static async Task<string> Token(string email)
        {
            using (var client = new HttpClient())
            {
                var form = new Dictionary<string, string> { { "grant_type", "password" }, { "username", email }, { "client_id", "tests" } };
                var response = await client.PostAsync(CommonConventionsPerServer.Singleton.OAUTH_TOKEN_URL, new FormUrlEncodedContent(form));
                return (string)JObject.Parse(await response.Content.ReadAsStringAsync())["access_token"];
            }
        }
    }
}
