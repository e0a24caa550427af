/*
 * Turns ImageCaptureCore scanner callbacks into .NET events for the rest of the scan capture code.
 * The framework calls the overridden delegate methods as a scanner session opens, a functional
 * unit is selected, overview and full scans finish, and errors or status arrive. Each relevant
 * callback logs, then raises one of the public events. Failures go through RaiseScanErrorEvent
 * with a localized title, which GetString reads from a resource instance that is resolved from the
 * registered ScanCapture module when none is supplied. Several callbacks only write to the console
 * and raise nothing.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ImageCaptureCore;
using ObjCRuntime;
using IXVEVO.ExtensionsVm.ScanCapture;

namespace IXVEVO.ExtensionsVm.ScanCapture
{
    public class MacScannerDelegate : ICScannerDeviceDelegate
    {
        /// <summary>
        /// DidEncounterError compares NSError.Code against this value to choose the paper-jam title
        /// and body instead of the generic communication-failure text.
        /// </summary>
        private const int AdfJammedErrorCode = -9933;

        #region Constructor
        /// <summary>
        /// A null resourceInstance falls back to the ScanCapture module's registered instance. The
        /// logger may be null, because every log call in the class goes through the
        /// null-conditional operator.
        /// </summary>
        public MacScannerDelegate(HPResourceInstance.Abstractions.IResourceInstance resourceInstance, IXVEVO.Jarvis.Logger.ILogHelper logger) : base()
        {
            _resourceInstance = resourceInstance;
            if (_resourceInstance == null)
            {
                _resourceInstance = HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(HPResourceInstance.Abstractions.ResourceModuleId.ScanCapture);
            }
            _logger = logger;
        }
        #endregion
        #region Event Raising
        /// <summary>
        /// Carries the file URL reported by either DidScanToUrl overload.
        /// </summary>
        public class DidScanEventArgs : EventArgs
        {
            public NSUrl Url { get; private set; }
            public DidScanEventArgs(NSUrl url)
            {
                this.Url = url;
            }
        }
        /// <summary>
        /// Holds one value taken from the status dictionary in DidReceiveStatusInformation. The
        /// value is passed through untyped, and its key is not included.
        /// </summary>
        public class ScanStatusEventArgs : EventArgs
        {
            public Object Status { get; private set; }
            public ScanStatusEventArgs(Object status)
            {
                this.Status = status;
            }
        }
        /// <summary>
        /// Method names the delegate callback that reported the failure. Link defaults to empty,
        /// and no call in this class supplies a different value.
        /// </summary>
        public class ScanErrorEventArgs : EventArgs
        {
            public string Method { get; private set; }
            public string Title { get; private set; }
            public string Description { get; private set; }
            public string Link { get; private set; }
            public ScanErrorEventArgs(string method, string title, string description, string link = "")
            {
                Method = method;
                Title = title;
                Description = description;
                Link = link;
            }
        }
        /// <summary>
        /// Each event starts with an empty delegate, so the callbacks can invoke it directly
        /// without a null check, even when nothing has subscribed.
        /// </summary>
        public event EventHandler<ScanStatusEventArgs> ScanStatusEvent = delegate { };
        public event EventHandler<ScanErrorEventArgs> ScanErrorEvent = delegate { };
        public event EventHandler<DidScanEventArgs> DidScanEvent = delegate { };
        public event EventHandler<EventArgs> ScannerReadyEvent = delegate { };
        public event EventHandler<EventArgs> DidSelectFunctionUnitEvent = delegate { };
        public event EventHandler<EventArgs> SessionOpenEvent = delegate { };
        public event EventHandler<EventArgs> ScanCompleteEvent = delegate { };
        public event EventHandler<EventArgs> OverviewScanCompleteEvent = delegate { };
        #endregion
        #region ICScannerDeviceDelegate
        public override void CommitEditing(NSObject objDelegate, Selector didCommitSelector, IntPtr contextInfo)
        {
            _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, "CommitEditing");
        }

        public override void DidBecomeAvailable(ICScannerDevice scanner)
        {
            _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, "DidBecomeAvailable");
        }

        /// <summary>
        /// SessionOpenEvent is raised even when error is set. On failure, subscribers therefore get
        /// ScanErrorEvent first and then SessionOpenEvent, so they cannot treat SessionOpenEvent
        /// alone as proof that the session opened.
        /// </summary>
        public override void DidOpenSession(ICDevice device, NSError error)
        {
            _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, "DidOpenSession" + error?.LocalizedDescription);
            if (error != null)
            {
                RaiseScanErrorEvent("DidOpenSession", GetString("ScanStatus-ScanCommunicationFailed-TitleText"), error?.LocalizedDescription);
            }
            SessionOpenEvent(this, EventArgs.Empty);
            _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, " Exit DidOpenSession");
        }

        public override void DidBecomeReady(ICDevice device)
        {
            Console.WriteLine("DidBecomeReady");
            _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, " Enter DidBecomeReady");
            ScannerReadyEvent(this, EventArgs.Empty);
            _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, " Exit DidBecomeReady");
        }

        /// <summary>
        /// Unlike DidOpenSession, this raises exactly one event: ScanErrorEvent when error is set,
        /// otherwise DidSelectFunctionUnitEvent.
        /// </summary>
        public override void DidSelectFunctionalUnit(ICScannerDevice scanner, ICScannerFunctionalUnit functionalUnit, NSError error)
        {
            Console.WriteLine("DidSelectFunctionalUnit " + error?.LocalizedDescription);
            _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, " Enter DidSelectFunctionalUnit");
            if (error != null)
            {
                RaiseScanErrorEvent("DidSelectFunctionalUnit", GetString("ScanStatus-ScanCommunicationFailed-TitleText"), error.LocalizedDescription);
            }
            else
            {
                DidSelectFunctionUnitEvent(this, EventArgs.Empty);
            }
            _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, " Exit DidSelectFunctionalUnit");
        }

        /// <summary>
        /// Closing without an error raises no event; only a failed close is reported to
        /// subscribers.
        /// </summary>
        public override void DidCloseSession(ICDevice device, NSError error)
        {
            _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, " Enter DidCloseSession");
            Console.WriteLine("DidCloseSession");
            if (error != null)
            {
                RaiseScanErrorEvent("DidCloseSession", GetString("ScanStatus-ScanCommunicationFailed-TitleText"), error.LocalizedDescription);
            }
            _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, " Exit DidCloseSession");
        }

        public override void DidChange(NSKeyValueChange changeKind, NSIndexSet indexes, NSString forKey)
        {
            Console.WriteLine("DidChange");
        }

        public override void DidChange(NSString forKey, NSKeyValueSetMutationKind mutationKind, NSSet objects)
        {
            Console.WriteLine("DidChange");
        }

        public override void DidChangeName(ICDevice device)
        {
            Console.WriteLine("DidChangeName");
        }

        /// <summary>
        /// Exactly one event results: ScanErrorEvent on failure, otherwise
        /// OverviewScanCompleteEvent.
        /// </summary>
        public override void DidCompleteOverviewScan(ICScannerDevice scanner, NSError error)
        {
            _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, " Enter DidCompleteOverviewScan");
            Console.WriteLine("DidCompleteOverviewScan " + error?.LocalizedDescription);
            if(error != null)
            {
                RaiseScanErrorEvent("DidCompleteOverviewScan", GetString("ScanStatus-ScanCommunicationFailed-TitleText"), error.LocalizedDescription);
            }
            else
            {
                OverviewScanCompleteEvent(this, EventArgs.Empty);
            }
            _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, " Exit DidCompleteOverviewScan");
        }

        public override void DidScanToBandData(ICScannerDevice scanner, ICScannerBandData data)
        {
            Console.WriteLine("DidScanToBandData");
        }

        /// <summary>
        /// Both DidScanToUrl overloads end in RaiseDidScanEvent; this one ignores the scanner
        /// argument. url.AbsoluteString is read before the event is raised, so a null url throws
        /// and no event is raised.
        /// </summary>
        public override void DidScanToUrl(ICScannerDevice scanner, NSUrl url)
        {
            Console.WriteLine("DidScanToUrl1 to " + url.AbsoluteString);
            RaiseDidScanEvent(url);
        }

        public override void DidScanToUrl(ICScannerDevice scanner, NSUrl url, NSData data)
        {
            Console.WriteLine("DidScanToUrl2 to " + url.AbsoluteString);
            RaiseDidScanEvent(url);
        }

        /// <summary>
        /// ScanCompleteEvent is raised whether or not the scan failed; on failure it follows the
        /// ScanErrorEvent. Subscribers that need to know the outcome must track the error event
        /// themselves.
        /// </summary>
        public override void DidCompleteScan(ICScannerDevice scanner, NSError error)
        {
            Console.WriteLine("DidCompleteScan " + error?.LocalizedDescription);
            _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, " Enter DidCompleteScan");
            if(error != null)
            {
                RaiseScanErrorEvent("DidCompleteScan", GetString("ScanStatus-ScanCommunicationFailed-TitleText"), error?.LocalizedDescription);
            }
            ScanCompleteEvent(this, EventArgs.Empty);
            _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, " Exit DidCompleteScan");
        }

        /// <summary>
        /// Always raises ScanErrorEvent, even when error is null. For example, Code equal to
        /// AdfJammedErrorCode gives the jam title and body text; any other code gives the
        /// communication-failure title with the error's own description. A null error makes
        /// error?.Code null, which takes the generic branch with a null description.
        /// </summary>
        public override void DidEncounterError(ICDevice device, NSError error)
        {
            _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, " Enter DidEncounterError");
            if (error != null)
            {
                _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, "DidEncounterError Error is" + error.LocalizedDescription);
                if(error.LocalizedFailureReason != null)
                {
                    _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, "DidEncounterError LocalizedFailureReason is" + error.LocalizedFailureReason);
                }
            }
            Console.WriteLine("DidEncounterError " + error?.LocalizedDescription);
            if (error?.Code == AdfJammedErrorCode)
            {
                RaiseScanErrorEvent("DidEncounterError", GetString("ScanStatus-AdfJammed-TitleText"), GetString("ScanStatus-AdfJammed-BodyText"));
            }
            else
            {
                RaiseScanErrorEvent("DidEncounterError", GetString("ScanStatus-ScanCommunicationFailed-TitleText"), error?.LocalizedDescription);
            }

            _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, " Exit DidEncounterError");
        }

        public override void DidReceiveButtonPress(ICDevice device, NSString buttonType)
        {
            Console.WriteLine("DidReceiveButtonPress");
        }

        public override void DidReceiveCustomNotification(ICDevice device, NSDictionary<NSString, NSObject> notification, NSData data)
        {
            Console.WriteLine("DidReceiveCustomNotification");
        }

        /// <summary>
        /// Raises one ScanStatusEvent for each non-null value in the dictionary, in the order the
        /// keys are enumerated; the keys themselves are not passed on. Any exception, including one
        /// from a null dictionary or from a subscriber's handler, is caught and logged, so it does
        /// not propagate back into the framework callback.
        /// </summary>
        public override void DidReceiveStatusInformation(ICDevice device, NSDictionary<NSString, NSObject> status)
        {
            try
            {
                Console.WriteLine("DidReceiveStatusInformation : ");

                foreach (var key in status.Keys)
                {
                    Console.WriteLine("status[{key}] = " + status[key]?.ToString());
                    if (status[key] != null)
                    {
                        RaiseScanStatusEvent(status[key]);
                    }
                }
            }
            catch (Exception e)
            {
                _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, " Exception in DidReceiveStatusInformation" + e);
                Console.WriteLine("DidReceiveStatusInformation exception: {0}" + e);
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Returns an empty string when the lookup throws. Returns null when no resource instance
        /// can be resolved, because the null-conditional call then assigns null over the empty
        /// default. Callers pass the result straight into error events, so titles can be empty or
        /// null.
        /// </summary>
        private string GetString(string stringId)
        {
            string strRet = string.Empty;

            // The lookup is retried on every call while the field is null, so a module registered
            // after construction is still picked up. Once found, the instance is cached in the
            // field.
            if(_resourceInstance == null)
            {
                _resourceInstance = HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(HPResourceInstance.Abstractions.ResourceModuleId.ScanCapture);
            }

            try
            {
                strRet = _resourceInstance?.GetString(stringId);
            }
            catch (Exception ex)
            {
                _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, " Exception in GetString" +ex);
            }

            return strRet;
        }
        #endregion

        /// <summary>
        /// Removal is only logged and printed; no event tells subscribers that the device went
        /// away.
        /// </summary>
        public override void DidRemoveDevice(ICDevice device)
        {
            _logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, " DidRemoveDevice");
            Console.WriteLine("DidRemoveDevice");
        }
        #region Raise Event
        /// <summary>
        /// These raise methods are public, so other code can raise the same events as the delegate
        /// callbacks. Their return value is always true and carries no success information.
        /// </summary>
        public bool RaiseDidScanEvent(NSUrl url)
        {
            DidScanEvent(this, new DidScanEventArgs(url));
            return true;
        }

        public bool RaiseScanStatusEvent(Object status)
        {
            ScanStatusEvent(this, new ScanStatusEventArgs(status));
            return true;
        }

        /// <summary>
        /// Link defaults to empty. The callbacks in this class pass only method, title and
        /// description.
        /// </summary>
        public bool RaiseScanErrorEvent(String method, string title, string description, string link = "")
        {
            ScanErrorEvent(this, new ScanErrorEventArgs(method, title, description, link));
            return true;
        }


        #endregion
        #region fileds
        /// <summary>
        /// This field is not readonly because GetString may replace a null value with the
        /// registered instance the first time it is needed.
        /// </summary>
        private HPResourceInstance.Abstractions.IResourceInstance _resourceInstance;
        private readonly IXVEVO.Jarvis.Logger.ILogHelper _logger;
        #endregion
    }
}
