/*
 * Drives one diagnostics run and shows its outcome. Run finds the selected device's queue name and
 * passes it to RunAllTests with a callback that moves the progress bar. It then stores the
 * responses and reloads the results table. LoadView calls Run at once when the controller was
 * opened with the StartPSDr action. The links view model is updated for the current language
 * before its flags decide which support buttons show.
 */
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using Gotham_Mac;
using IXVEVO.Diagnostics.Abstractions;
using IXVEVO.ExtensionsVm.Abstractions;
using IXVEVO.ExtensionsVm.ExtensionBase;
using IXVEVO.ExtensionsVm.PsDrSoftwareVm;

namespace Support
{
    /// <summary>
    /// Diagnose and Fix: runs the diagnostics' tests on the selected printer's print queue, showing
    /// their progress and then each test's result with the problems it found, and offers the support
    /// links for the user's language (the support forum, the virtual agent). Opened to start
    /// (StartPSDr), it runs the tests at once.
    /// </summary>
    public class DiagnoseAndFixViewController : BaseViewController
    {
        private readonly IHPDiagnostics _diagnostics;
        private readonly PsDrLinksVm _links;
        private readonly IVirtualAgentVm _virtualAgent;
        private readonly bool _start;
        private readonly NSTextField _queue = NSTextField.CreateLabel(string.Empty);
        private readonly NSProgressIndicator _progress = new NSProgressIndicator { Identifier = "Progress", Indeterminate = false };
        private readonly NSTableView _results = new NSTableView { Identifier = "Results" };
        private readonly NSButton _run;
        private readonly NSButton _forum;
        private readonly NSButton _agent;
        private IList<DiagnoseResponse> _responses = new List<DiagnoseResponse>();

        public DiagnoseAndFixViewController(IHPDiagnostics diagnostics, PsDrLinksVm links, IVirtualAgentVm virtualAgent, ExtensionCommandEventArgs args)
        {
            _diagnostics = diagnostics;
            _links = links;
            _virtualAgent = virtualAgent;
            // Null args, or any other action, leave starting the tests to the Run button.
            _start = args?.Action == "StartPSDr";
            Name = "Diagnose and Fix";
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _queue.Identifier = "Queue";
            // A response with testId "T1", status "Failed" and one problem "P1" with text
            // "Offline" shows as "T1: Failed - P1 (Offline)". Rows are read from _responses, which
            // each run replaces.
            _results.DataSource = new ListTableSource(() => _responses.Select(r => $"{r.testId}: {r.diagnoseStatus}"
                + string.Concat(r.DetectedProblemList.Select(p => $" - {p.ProblemId} ({p.ProblemStr})"))).ToList());
            _run = NSButton.CreateButton("Run the tests", Run);
            _forum = NSButton.CreateButton("Support forum", () => _sysUtils.Launcher.Launch(_links.HPSupportForumLinkUri));
            _agent = NSButton.CreateButton("Virtual agent", OpenVirtualAgent);
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_queue);
            View.AddSubview(_run);
            View.AddSubview(_progress);
            View.AddSubview(_results);
            View.AddSubview(_forum);
            View.AddSubview(_agent);
            _links.UpdateLinksPerLanguage(_sysUtils.SystemInfo, _sysUtils.SystemInfo.GetCurrentLanguage());
            // Set after UpdateLinksPerLanguage, so the visibility reflects the current language.
            _forum.Hidden = !_links.ShowSupportForumLink;
            _agent.Hidden = !_links.ShowVirtualAgentLink;
            if (_start)
            {
                Run();
            }
        }

        /// <summary>
        /// The printer's queue is the first the computer lists for it, else one named after its model.
        /// </summary>
        private async void Run()
        {
            // With no device model there is no queue name to test, so the run stops with a message
            // and leaves the button enabled.
            var device = SelectedDevice?.Device?.DeviceModel;
            if (device == null)
            {
                _queue.StringValue = "No printer is selected";
                return;
            }
            // Falls back to ModelName when the computer lists no system devices for the printer,
            // or when the first one has a null name.
            var queue = device.Discovery.SystemDevices?.FirstOrDefault()?.Name ?? device.ModelName;
            _queue.StringValue = "Print queue: " + queue;
            // Disabled for the run and enabled again only after RunAllTests completes, so a second
            // run cannot start before the first run's results arrive.
            _run.Enabled = false;
            _progress.DoubleValue = 0;
            // The callback sets the bar directly to each percent reported.
            _responses = await _diagnostics.RunAllTests(queue, percent => _progress.DoubleValue = percent);
            _results.ReloadData();
            _run.Enabled = true;
        }

        private async void OpenVirtualAgent()
        {
            // _responses.Count > 0 is false until a run has returned at least one response.
            var url = await _virtualAgent.GetVirtualAgentURL(SelectedDevice?.Device?.DeviceModel, _sysUtils.SystemInfo, _appSettings, "status", 0, _responses.Count > 0, false, _logHelper);
            _sysUtils.Launcher.Launch(url);
        }
    }
}
