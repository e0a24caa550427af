// Stand-in for the macOS print system and the vendor's diagnostics service (IXVEVO.Diagnostics.Abstractions.IHPDiagnostics):
// the computer's print queues are those the stand-in printers came with (Printers.json) and those of the
// print-queue store; the tests check a queue against the state of its stand-in printer.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Diagnostics.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;
using Newtonsoft.Json;

namespace IXVEVO.Diagnostics
{
    public partial class StandInDiagnostics : IHPDiagnostics
    {
        private static readonly TestIdentifer[] AllTests =
        {
            TestIdentifer.PrintSpooler, TestIdentifer.DeviceManager, TestIdentifer.PrintQueueErrors, TestIdentifer.PortMismatch,
            TestIdentifer.DriverCheck, TestIdentifer.PrinterOffline, TestIdentifer.PrintJobStuckInQueue
        };

        private readonly StandInDeviceManager _deviceManager;

        public StandInDiagnostics(StandInDeviceManager deviceManager)
        {
            _deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
        }

        /// <summary>
        /// The device when the computer has a print queue for its printer, else null.
        /// </summary>
        public Task<DeviceDataContract> CheckIfDeviceIsAssociated(DeviceDataContract currentDevice)
        {
            var printer = _deviceManager.FindPrinter(currentDevice);
            var associated = printer != null && InstalledQueues().Any(q => IsQueueOf(printer, q));
            return Task.FromResult(associated ? currentDevice : null);
        }

        /// <summary>
        /// One response a test, in order; progress gets the percentage done after each. A queue the
        /// computer lacks, or of no known printer, fails every test with InvalidPrintQueueName.
        /// </summary>
        public async Task<IList<DiagnoseResponse>> RunAllTests(string printQueueName, Action<int> Progress)
        {
            var printer = InstalledQueues().Contains(printQueueName) ? _deviceManager.Printers.FirstOrDefault(p => IsQueueOf(p, printQueueName)) : null;
            var responses = new List<DiagnoseResponse>();
            foreach (var test in AllTests)
            {
                var watch = Stopwatch.StartNew();
                var problems = printer == null ? null : Diagnose(test, printQueueName, printer);
                responses.Add(new DiagnoseResponse
                {
                    testId = test,
                    diagnoseStatus = problems == null ? DiagnoseStatus.InvalidPrintQueueName : problems.Count > 0 ? DiagnoseStatus.ProblemFound : DiagnoseStatus.NoProblemFound,
                    DetectedProblemList = problems ?? new List<DetectedProblemInfo>(),
                    diagnoseResponse = JsonConvert.SerializeObject(problems ?? new List<DetectedProblemInfo>()),
                    AttemptedFixActionList = new List<FixActionInfo>(),
                    fixStatus = FixStatus.NotStarted,
                    TimeElapsed = watch.Elapsed.ToString()
                });
                Progress?.Invoke(responses.Count * 100 / AllTests.Length);
                await Task.Yield();
            }
            return responses;
        }

        /// <summary>
        /// The queues the stand-in printers came with, then those installed since.
        /// </summary>
        private IEnumerable<string> InstalledQueues()
        {
            return _deviceManager.Printers.SelectMany(p => p.SystemDevices.Select(q => q.Name)).Concat(StandInPrintQueues.Names()).Distinct();
        }

        /// <summary>
        /// A queue is the printer's when the printer lists it or it is named after the printer's model.
        /// </summary>
        private static bool IsQueueOf(StandInPrinter printer, string queue)
        {
            return printer.SystemDevices.Any(q => q.Name == queue) || queue == printer.ModelName;
        }

        private static List<DetectedProblemInfo> Diagnose(TestIdentifer test, string queue, StandInPrinter printer)
        {
            var problems = new List<DetectedProblemInfo>();
            switch (test)
            {
                case TestIdentifer.PrintQueueErrors:
                    foreach (var alert in printer.Online ? printer.Alerts.Where(a => a.IsError) : Enumerable.Empty<StandInAlert>())
                    {
                        var problem = alert.Status == StatusType.PrinterJam || alert.Status == StatusType.PaperJam ? DetectedProblemId.PrinterStatePaperJam
                            : alert.Status == StatusType.StatusDoorOpen ? DetectedProblemId.PrinterStateDoorOpen : DetectedProblemId.PrinterStateError;
                        problems.Add(new DetectedProblemInfo { ProblemId = problem, ProblemStr = $"{queue}: {alert.Status}" });
                    }
                    break;
                case TestIdentifer.PortMismatch:
                    var port = printer.SystemDevices.FirstOrDefault(q => q.Name == queue)?.PrinterPort;
                    if (printer.Network != null && port != null && Uri.TryCreate(port, UriKind.Absolute, out var address) && address.Host != printer.Network.IpAddress)
                    {
                        problems.Add(new DetectedProblemInfo { ProblemId = DetectedProblemId.PortMismatchDetected, ProblemStr = $"{queue} prints to {address.Host}, the printer is at {printer.Network.IpAddress}" });
                    }
                    break;
                case TestIdentifer.DriverCheck:
                    if (!printer.Online)
                    {
                        var problem = printer.Network == null ? DetectedProblemId.PrinterUSBCableDisconnected : DetectedProblemId.PrinterConnectionProblem;
                        problems.Add(new DetectedProblemInfo { ProblemId = problem, ProblemStr = $"{printer.ModelName} does not answer" });
                    }
                    break;
                case TestIdentifer.PrinterOffline:
                    if (!printer.Online)
                    {
                        problems.Add(new DetectedProblemInfo { ProblemId = DetectedProblemId.PrinterStateOffline, ProblemStr = $"{queue} is offline" });
                    }
                    break;
            }
            return problems;
        }
    }
}
