/*
 * Checks the system-utilities object that the running program exposes through AppDelegate: system
 * information, the URL launcher, the Wi-Fi adapter, and the UI context that sends work back to a
 * captured SynchronizationContext. All tests in the "Program" collection share one started
 * program, so global state changed here (the current culture) is put back in a finally block. The
 * nested OneThreadContext gives the UI context a dedicated thread of its own to be created on, so
 * the thread that later runs its work can be compared with that thread.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.SysUtils;
using Xunit;

namespace Gotham_Mac.Tests.SysUtils
{
    /// <summary>
    /// The system utilities and storage the started program made.
    /// </summary>
    [Collection("Program")]
    public class SystemUtilitiesTests
    {
        [Fact]
        public async Task SystemInfoTellsLanguageRegionPlatformAndVersions()
        {
            var info = AppDelegate.SystemUtilities.SystemInfo;

            // Language must be exactly two lowercase letters and region exactly two uppercase
            // letters, both anchored at each end.
            Assert.Matches("^[a-z]{2}$", info.GetCurrentLanguage());
            Assert.Matches("^[A-Z]{2}$", info.GetCurrentRegion());
            Assert.Equal(HP_Platform.Mac, info.GetPlatform());
            // Only the start is anchored, so "14.2" and "14.2.1" both match, as long as the
            // version opens with major.minor digits.
            Assert.Matches(@"^\d+\.\d+", await info.GetOsVersion());
            Assert.Equal("Gotham_Mac.1.0.1", info.GetAppVersion());
        }

        [Fact]
        public void ALocaleWithoutACountryGivesAnEmptyRegion()
        {
            var culture = CultureInfo.CurrentCulture;
            // A neutral culture such as "en" has no country part, so the region must come back as
            // an empty string rather than throwing.
            CultureInfo.CurrentCulture = new CultureInfo("en");
            try
            {
                Assert.Equal(string.Empty, AppDelegate.SystemUtilities.SystemInfo.GetCurrentRegion());
            }
            finally
            {
                // Restored in finally so that a failed assertion cannot leave this thread's
                // culture changed for the tests that follow.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void LauncherOpensWebAddresses()
        {
            var launcher = AppDelegate.SystemUtilities.Launcher;

            Assert.True(launcher.Launch("https://127.0.0.1/help page"));
            // OpenedUrls records what the workspace was asked to open; the space in the path must
            // reach it percent-encoded as %20.
            Assert.Equal("https://127.0.0.1/help%20page", NSWorkspace.SharedWorkspace.OpenedUrls.Last());
            // An empty string is refused with false and nothing is opened.
            Assert.False(launcher.Launch(""));
        }

        [Fact]
        public async Task WifiNetworksAreListedJoinedAndLeft()
        {
            var wifi = AppDelegate.SystemUtilities.WifiAdapter;
            // The empty error callback ignores failures; the SSID joined at the start lets the
            // network list be checked for its current-network flag.
            var joined = wifi.GetWifiConnectedSSID(e => { });

            var networks = await wifi.GetAvailableNetworksAsync(joined);
            Assert.Single(networks, n => n.IsCurrentWifiNetwork && n.SSID == joined);
            Assert.Contains(networks, n => n.IsDualBandNetwork);
            // Exactly one listed network may count as a beacon network, and it must be open (no
            // encryption).
            var beacon = networks.Single(n => HPSystemUtilities_Base.IsBeaconNetwork(n.SSID));
            Assert.Equal(WifiEncryptionType.NoEncryption, beacon.EncryptionType);

            // An SSID that is not in range gives AccessPointDisabled, not NotSuccess.
            Assert.Equal(WifiConnectResult.AccessPointDisabled, await wifi.ConnectAsync("No Such Network"));
            Assert.Equal(WifiConnectResult.Success, await wifi.ConnectAsync(beacon));
            Assert.Equal(beacon.SSID, wifi.GetWifiConnectedSSID(e => { }));
            var profiles = await wifi.GetNetworkKeyAndType();
            Assert.Contains(profiles, p => p.IsWifi && p.Ssid == beacon.SSID);
            Assert.Equal("Wifi", wifi.CurrentNetworkType);

            // A WPA2-PSK network other than the original is chosen, so a wrong password is
            // actually tried rather than matching an existing join.
            var secured = networks.First(n => n.EncryptionType == WifiEncryptionType.WPA2_PSK && n.SSID != joined);
            Assert.Equal(WifiConnectResult.NotSuccess, await wifi.ConnectAsync(secured.SSID, "wrong password"));
            // Leaving the beacon by SSID with a null second argument reports NotSet, yet the next
            // check shows that no network is left joined.
            Assert.Equal(WifiConnectResult.NotSet, await wifi.DisconnectAsync(beacon.SSID, null));
            Assert.True(string.IsNullOrEmpty(wifi.GetWifiConnectedSSID(e => { })));
            Assert.Equal(WifiConnectResult.NotSuccess, await wifi.DisconnectAsync(null, joined, "wrong password"));
        }

        [Fact]
        public async Task UiContextRunsWorkOnTheCapturedContext()
        {
            var context = new OneThreadContext();
            var uiContext = await context.Run(() => AsyncUiContext.Create());
            int threadId = 0;

            Assert.True(await uiContext.ExecuteOnUiThread(() => threadId = Environment.CurrentManagedThreadId));
            Assert.Equal(context.ThreadId, threadId);
            // An exception thrown inside the action must reach the awaiting caller, and a null
            // action must give ArgumentNullException.
            await Assert.ThrowsAsync<InvalidOperationException>(() => uiContext.ExecuteOnUiThread(() => throw new InvalidOperationException()));
            await Assert.ThrowsAsync<ArgumentNullException>(() => uiContext.ExecuteOnUiThread((Action)null));
        }

        /// <summary>
        /// A SynchronizationContext over one thread of its own, like a UI thread.
        /// </summary>
        private class OneThreadContext : SynchronizationContext
        {
            /// <summary>
            /// Queue of pending work: Post adds from any thread and the single worker thread takes
            /// items in order. CompleteAdding is not called here, so the loop waits for the life of
            /// the process.
            /// </summary>
            private readonly System.Collections.Concurrent.BlockingCollection<Action> _work = new System.Collections.Concurrent.BlockingCollection<Action>();

            public OneThreadContext()
            {
                var thread = new Thread(() =>
                {
                    // Installed on the worker thread itself, so any code run there sees this as
                    // SynchronizationContext.Current.
                    SetSynchronizationContext(this);
                    foreach (var action in _work.GetConsumingEnumerable())
                    {
                        action();
                    }
                }) { IsBackground = true };
                thread.Start();
                ThreadId = thread.ManagedThreadId;
            }

            public int ThreadId { get; }

            public override void Post(SendOrPostCallback d, object state)
            {
                // Post only queues the callback; it runs later, one item at a time, on the worker
                // thread.
                _work.Add(() => d(state));
            }

            /// <summary>
            /// Runs func on the worker thread and completes the returned task with its result once
            /// that queued item has run.
            /// </summary>
            public Task<T> Run<T>(Func<T> func)
            {
                var done = new TaskCompletionSource<T>();
                Post(s => done.SetResult(func()), null);
                return done.Task;
            }
        }
    }
}
