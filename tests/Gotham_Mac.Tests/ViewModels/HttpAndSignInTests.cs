using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Linq;
using IXVEVO.AppTracking;
using IXVEVO.AppTracking.Abstractions;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.Http;
using Xunit;

namespace Gotham_Mac.Tests.ViewModels
{
    [Collection("Program")]
    public class HttpAndSignInTests
    {
        [Fact]
        public async Task GetAndPostReachTheServer()
        {
            var port = 18000 + Environment.ProcessId % 1000;
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                var server = Task.Run(async () =>
                {
                    for (int i = 0; i < 2; i++)
                    {
                        var context = await listener.GetContextAsync();
                        var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        var answer = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + body);
                        context.Response.StatusCode = body == "bad" ? 400 : 200;
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                        context.Response.Close();
                    }
                });

                IHttpProvider http = new HttpProvider(AppDelegate.Logger);
                http.InitializeProtocolCapability(new Uri($"http://127.0.0.1:{port}/ignored"), false);
                using (var get = await http.GetAsync("/status"))
                {
                    Assert.True(get.IsSuccessStatusCode);
                    Assert.Equal("GET /status ", await get.Content.ReadAsStringAsync());
                }
                using (var post = await http.PostAsync($"http://127.0.0.1:{port}/jobs", http.CreateContent("bad")))
                {
                    Assert.Equal((int)HttpStatusCode.BadRequest, post.StatusCode);
                    Assert.Throws<System.Net.Http.HttpRequestException>(() => post.EnsureSuccessStatusCode());
                }
                await server;
            }
        }

        [Fact]
        public async Task SignInStateComesFromTheActiveLogonService()
        {
            var logon = (LogonService)LogonServiceActive.Instance;
            Assert.False(await LogonServiceActive.Instance.IsUserLoggedIn());

            logon.SignInTestUser("Ada", "Lovelace", "ada@example.com");
            Assert.True(await LogonServiceActive.Instance.IsUserLoggedIn());
            Assert.Equal("ada@example.com", LogonServiceActive.Instance.EmailAddress);
            Assert.NotNull(LogonServiceActive.Instance.AccessCode);

            // The login report names the signed-in user.
            await TrackerSingleton.SetUserOptInAsync(true);
            await TrackerSingleton.Instance.TrackHpcLogin("success", LoginAction.Login, LoginMethod.Manual);
            var report = Tracker.Instance.PdsmqApi.Events.Last();
            await TrackerSingleton.SetUserOptInAsync(false);
            Assert.Equal("hpclogin_summary", report.Name);
            Assert.Equal(logon.Sub, report.Fields["hpid_sub"]);

            await logon.Logout();
            Assert.False(await LogonServiceActive.Instance.IsUserLoggedIn());
        }
    }
}
