using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.SolutionFinderService.Abstractions;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace IXVEVO.SolutionFinderService
{
    public class SolutionFinder : ISolutionFinderService
    {
        // private field declarations start

        private readonly IHttpProvider _httpProvider = null;
        private readonly ILogHelper _loghelper = null;
        private bool _isTestMode;
        private IHPLauncher _launcher = null;
        private ISystemInfo _systemInfo = null;
        /// <summary>
        /// Maps printer status values to the sub-issue names the support service expects. Several
        /// raw numeric values deliberately share one name; for example, 32, 33, 39, 82 and 221 all
        /// send "InkSupplyFailure". The collection initializer adds each entry with Add, so a
        /// repeated key, including a cast number equal to a named member, throws while the object
        /// is being constructed.
        /// </summary>
        private readonly Dictionary<StatusType, String> _statusMap = new Dictionary<StatusType, String>
        {
            {StatusType.Busy, "Busy"}, // General
            {StatusType.PrintingIOReceivedJob, "PrintingIOReceivedJob"},
            {StatusType.TurningOff, "TurningOff"},
            {StatusType.CancelingAJob, "CancelingAJob"},
            {StatusType.DryWaitTime, "DryWaitTime"},
            {StatusType.PenChangeOccurring, "PenChangeOccurring"},
            {StatusType.OutOfPaper, "OutOfPaper"},
            {StatusType.BannerMismatch, "BannerMismatch"},

            {StatusType.PaperJam, "PaperJam"},  // Paper Jam
            {StatusType.CarriageStall, "CarriageStall"},

            {StatusType.InkSupplyFailure, "InkSupplyFailure"},  // Ink Supply
            {StatusType.CleanOutTrayIsMissing, "CleanOutTrayIsMissing"},
            {StatusType.OutputBinFull, "OutputBinFull"},
            {StatusType.MediaSizeMismatch, "MediaSizeMismatch"},
            {StatusType.ServiceStall, "ServiceStall"},
            {StatusType.OutOfInk, "OutOfInk"},

            // pseudo status from LMS
            {StatusType.PumpStall, "PumpStall"}, // 90 == 88
            {(StatusType)88, "PumpStall"},

            {StatusType.Tray2Missing, "Tray2Missing"},
            {StatusType.DuplexerMissing, "DuplexerMissing"},
            {StatusType.OutputTrayClosed, "OutputTrayClosed"},
            {StatusType.Non_HP_ApprovedInkSupply, "Non-IXVEVO-ApprovedInkSupply"},
            {StatusType.MediaTypeMismatch, "MediaTypeMismatch"},
            {StatusType.PickMotorStall, "PickMotorStall"},
            {StatusType.IDSStartingUp, "IDSStartingUp"},
            {StatusType.MediaUpsideDown, "MediaUpsideDown"},
            {StatusType.MediaTooWide, "MediaTooWide"},

            // pseudo status from LMS
            {StatusType.CDTrayEngaged, "CDTrayEngaged"}, //94 == 93
            {(StatusType)93, "CDTrayEngaged"},

            {StatusType.GeneralPrinterError, "GeneralPrinterError"},
            {StatusType.PrintingInternalPrintJob, "PrintingInternalPrintJob"},

            {(StatusType)33, "InkSupplyFailure"},
            {StatusType.PenFailure, "PenFailure"},
            {(StatusType)39, "InkSupplyFailure"},
            {(StatusType)32, "InkSupplyFailure"},

            {(StatusType)45, "PrintingIOReceivedJob"},
            {(StatusType)46, "GeneralPrinterError"},
            {(StatusType)55, "PenFailure"},
            {(StatusType)57, "PrintingIOReceivedJob"},
            {(StatusType)58, "PrintingIOReceivedJob"},
            {(StatusType)59, "PrintingIOReceivedJob"},
            {(StatusType)65, "PrintingIOReceivedJob"},

            {(StatusType)82, "InkSupplyFailure"},
            {(StatusType)84, "PenFailure"},
            {(StatusType)85, "PenFailure"},
            {(StatusType)86, "PenFailure"},
            {(StatusType)141, "PenFailure"},
            {(StatusType)142, "GeneralPrinterError"},
            {(StatusType)177, "OutOfInk"},
            {(StatusType)199, "PenFailure"},

            {(StatusType)243, "PenFailure"},
            {(StatusType)246, "PrintingIOReceivedJob"},

            {StatusType.ScannerFeederOpen, "ScannerFeederOpen"},
            {(StatusType)184, "ScannerFeederOpen"},

            {(StatusType)221, "InkSupplyFailure"}, //221

            {(StatusType)103, "Tray2Missing"},  // 103

            {(StatusType)6, "InkSupplyFailure"},  // 6
            {StatusType.CartridgeCounterfeit, "CartridgeCounterfeit"}, // 24
            {StatusType.CalibrationRequired, "CalibrationRequired"}, //17
            {StatusType.CartridgeRefilled, "CartridgeRefilled"}, //37
            {StatusType.GenuineHPSuppliesForAnotherPrinter, "GenuineHPSuppliesForAnotherPrinter"}, //77
            {StatusType.InputTrayOverLoaded, "InputTrayOverLoaded"}, //96
            {StatusType.InReserveMode, "InReserveMode"}, //99
            {StatusType.InsertSETUPCartridge, "InsertSETUPCartridge"}, //105
            {StatusType.LightPipeBlocked, "LightPipeBlocked"}, // 110
            {StatusType.MaintenanceInProgress, "MaintenanceInProgress"},
            {StatusType.ManualDuplex, "ManualDuplex"}, // 120
            {StatusType.ManuallyFeed, "ManuallyFeed"}, // 121
            {StatusType.MediaPrompt, "MediaPrompt"}, //125
            {StatusType.MediaSourceMismatch, "MediaSourceMismatch"},
            {StatusType.MediaTooLongToAutoDuplex, "MediaTooLongToAutoDuplex"},
            {StatusType.MediaTooShortToAutoDuplex, "MediaTooShortToAutoDuplex"},
            {StatusType.MediaTooShortToPrint, "MediaTooShortToPrint"},
            {StatusType.PrintBarStall, "PrintBarStall"}, //165
            {StatusType.Offline, "Offline"}
        };

        /// <summary>
        /// Maps each pending request to the PrtrIssue value sent to the service. A request missing
        /// from this map still produces a query, just without a PrtrIssue parameter.
        /// </summary>
        private readonly Dictionary<SfsRequest, String> _requestMap = new Dictionary<SfsRequest, String>
        {
            {SfsRequest.PrintJobStuckInQueue, "PrintJobStuckInQueue"},
            {SfsRequest.SpoolerServiceNotRunning, "SpoolerServiceNotRunning"}
        };
        // private field declarations end

        /// constructor
        public SolutionFinder(IHttpProvider httpProvider, ISystemInfo systemInfo, IHPLauncher launcher, ILogHelper logger = null, bool isTestMode = false)
        {
            // The HTTP provider, system info and launcher are required, but the logger may be
            // null, so every logging call in this class is guarded by a null check.
            if (httpProvider == null)
            {
                throw new ArgumentNullException("httpProvider");
            }
            if (systemInfo == null)
            {
                throw new ArgumentNullException("systemInfo");
            }
            if (launcher == null)
            {
                throw new ArgumentNullException("launcher");
            }
            _httpProvider = httpProvider;
            _loghelper = logger;
            _launcher = launcher;
            _systemInfo = systemInfo;

            SfsRequestUri = string.Empty;
            SfsLaunchUri = string.Empty;

            // Language and country are read once, at construction. LangCode is kept exactly as the
            // system returns it, because the localized-only filter compares it by exact string
            // equality. CountryCode is lower-cased, so a region of "US" is sent as "cc=us".
            LangCode = _systemInfo.GetCurrentLanguage();
            _isTestMode = isTestMode;
            CountryCode = _systemInfo.GetCurrentRegion().ToLower();
        }

        /// <summary>
        /// Holds the full url of the most recent partial string GET
        /// </summary>
        public string SfsRequestUri { get; private set; }

        /// <summary>
        /// Holds the full url of the most recent solution launched
        /// </summary>
        public string SfsLaunchUri { get; private set; }

        /// <summary>
        /// Holds the language code derived from the current UI Locale
        /// </summary>
        public string LangCode { get; set; }

        /// <summary>
        /// Holds the country code derived from the current UI Locale
        /// </summary>
        public string CountryCode { get; set; }

        /// <summary>
        /// Like the title says.
        /// </summary>
        public Dictionary<StatusType, string> StatusMap
        {
            get
            {
                return _statusMap;
            }
        }

        /// <summary>
        /// Like the title says.
        /// </summary>
        public Dictionary<SfsRequest, string> RequestMap
        {
            get
            {
                return _requestMap;
            }
        }

        /// <summary>
        /// Checks the status map to see if we have a listing for given status.
        /// This is a fast way to make the "Contact IXVEVO" icon and context menu item disabled if no solutions are present.
        /// If a solution is available but points to a page of links, the asynchronous call must be made.
        /// </summary>
        /// <param name="status">StatusType. Can be many of the printer status enumerations</param>
        /// <returns>True if a SFS solution is possible</returns>
        public bool IsSolutionAvailable(StatusType status)
        {
            // This only checks the map. GetSolutions also queries statuses that are not listed,
            // using the enum name, so false here does not mean the service would return nothing.
            return _statusMap.ContainsKey(status);
        }

        /// <summary>
        /// Launch the best default solution associated with the SFS solution object.
        /// </summary>
        /// <param name="sfsSolution">must not be null</param>
        /// <returns>True if it successfully launched a solution</returns>
        public bool LaunchSolution(ISfsSolution sfsSolution)
        {
            if (sfsSolution == null)
            {
                throw new ArgumentNullException("sfsSolution");
            }
            bool result = false;
            try
            {
                // SfsLaunchUri is recorded before the link is validated, so it holds the last
                // attempted link even when nothing was opened.
                SfsLaunchUri = sfsSolution.Uri;
                // Only absolute http or https links are passed to the launcher. Anything else is
                // logged and the method returns false.
                if (IsWebUri(sfsSolution.Uri))
                {
                    _launcher.Launch(sfsSolution.Uri);
                    result = true;
                }
                else if (_loghelper != null)
                {
                    _loghelper.LogError(@"Sfs solution Uri not launched : " + sfsSolution.Uri);
                }
            }
            catch (Exception e)
            {
                if (_loghelper != null)
                {
                    _loghelper.LogException(e.Message, e);
                }
            }
            return result;
        }

        /// <summary>
        /// launch a solution to help the user resolve the generic printer status
        /// </summary>
        /// <param name="device">an instance of IDeviceStatusInfo</param>
        /// <param name="solutionsOnly">when true, ignore PageOfLinks w/no results and web lookup</param>
        /// <param name="localizedOnly">when true, ignore results not in current UI Locale</param>
        /// <returns>True if a solution was launched</returns>
        public async Task<bool> LaunchSolution(IDeviceStatusInfo device, bool solutionsOnly, bool localizedOnly)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            bool result = false;
            if (_loghelper != null)
            {
                _loghelper.LogEnter(device.DisplayName + " has " + device.Status.ToString());
            }
            // launchIfOnlyOne is false here so that the first result is opened exactly once, by
            // the call just below, rather than also inside GetSolutions.
            List<ISfsSolution> foundSolutions = await GetSolutions(device, solutionsOnly, localizedOnly, false);
            if (foundSolutions.Count > 0)
            {
                // Results keep the order of the service's array, so the first entry counts as the
                // best one.
                result = LaunchSolution(foundSolutions[0]);
            }
            if (_loghelper != null)
            {
                _loghelper.LogExit(device.DisplayName + " had " + device.Status.ToString());
            }
            return result;
        }


        /// <summary>
        /// Given a device status, make a REST call to the SFS service to see if we can find a helpful solution
        /// using the current computer's platform and language, and the device's product number and model name.
        /// </summary>
        /// <param name="device">an instance of IDeviceStatusInfo</param>
        /// <param name="solutionsOnly">when true, ignore PageOfLinks w/no results and web lookup</param>
        /// <param name="localizedOnly">when true, ignore results not in current UI Locale</param>
        /// <param name="launchIfOnlyOne">when true, automatically launch the solution</param>
        /// <returns>the filtered list of solutions, possibly empty</returns>
        public async Task<List<ISfsSolution>> GetSolutions(IDeviceStatusInfo device, bool solutionsOnly, bool localizedOnly, bool launchIfOnlyOne)
        {
            // can't help if we don't have a device
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            List<ISfsSolution> results = new List<ISfsSolution>();
            if (_loghelper != null)
            {
                _loghelper.LogEnter(device.DisplayName + " has " + device.Status.ToString());
            }
            // SFS relies on either the product number or model name to find useful results, bail out if missing
            if (!string.IsNullOrEmpty(device.ProductNumber) || !string.IsNullOrEmpty(device.ModelName))
            {
                try
                {
                    // build the GET string
                    SfsRequestUri = await GetPartialUriString(device);
                    // add the actual status we have
                    try
                    {
                        string statusString;
                        // A status that is not in the map is still sent to the service under its
                        // enum name. Only a log line marks the miss.
                        if (_statusMap.ContainsKey(device.Status))
                        {
                            statusString = _statusMap[device.Status];
                        }
                        else
                        {
                            statusString = device.Status.ToString();
                            if (_loghelper != null)
                            {
                                _loghelper.LogInfo(LogLevel.Information, @"Sfs PrtrSubIssue not found : " + statusString);
                            }
                        }
                        // The sub-issue string is appended as is, so any status name must already
                        // be valid in a query string.
                        SfsRequestUri = SfsRequestUri + @"&PrtrIssue=DeviceStatus&PrtrSubIssue=" + statusString;
                    }
                    catch (Exception)
                    {
                        if (_loghelper != null)
                        {
                            _loghelper.LogInfo(LogLevel.Information, @"Sfs PrtrSubIssue not found : " + device.Status.ToString());
                        }
                    }
                    if (_loghelper != null)
                    {
                        _loghelper.LogInfo(LogLevel.Information, @"SfsRequestUri = " + SfsRequestUri);
                    }

                    // this is a HTTP GET request
                    _httpProvider.InitializeProtocolCapability(new Uri(CommonConventionsPerServer.Singleton.SOLUTION_FINDER_URL), true);
                    _httpProvider.Port = 80;
                    _httpProvider.Timeout = new TimeSpan(0, 0, 30);
                    try
                    {
                        // filter the results
                        JArray jsonArray = JArray.Parse(await(await _httpProvider.GetAsync(SfsRequestUri)).Content.ReadAsStringAsync());
                        if (jsonArray.Count > 0)
                        {
                            if (_loghelper != null)
                            {
                                _loghelper.LogInfo(LogLevel.Information, @"Sfs FoundSolutions Count = " + jsonArray.Count.ToString());
                            }
                            // Array elements that are not objects are skipped silently by
                            // Children<JObject>().
                            foreach (JObject item in jsonArray.Children<JObject>())
                            {
                                // assume success until failure is detected
                                bool matchedCriteria = true;
                                SfsSolution sfsSolution = new SfsSolution(item);
                                // check the solutions only constraint
                                if (solutionsOnly && !sfsSolution.SolutionType.Equals(@"SolutionFound"))
                                {
                                    if (_loghelper != null)
                                    {
                                        _loghelper.LogInfo(LogLevel.Information, @"SfsSolutionType = " + sfsSolution.SolutionType);
                                    }
                                    matchedCriteria = false;
                                }
                                // check the localized only constraint
                                if (localizedOnly && !sfsSolution.LanguageCode.Equals(LangCode))
                                {
                                    if (_loghelper != null)
                                    {
                                        _loghelper.LogInfo(LogLevel.Information, @"SfsSolutionLanguageCode = " + sfsSolution.LanguageCode);
                                    }
                                    matchedCriteria = false;
                                }
                                // by judicious filtering, we get the matching false but have the page of links to open
                                if (matchedCriteria)
                                {
                                    results.Add(sfsSolution);
                                }
                                else if (sfsSolution.UriType.Equals(@"ProductPage"))
                                {
                                    results.Add(sfsSolution);
                                }
                            }
                            if (_loghelper != null)
                            {
                                _loghelper.LogInfo(LogLevel.Information, @"Sfs PresentedSolutions Count = " + results.Count.ToString());
                            }
                        }
                        else
                        {
                            // An empty array is logged the same way as a parse failure, and the
                            // method returns an empty list.
                            if (_loghelper != null)
                            {
                                _loghelper.LogError(@"SFS GetSolutions() failed to parse the jsonResponse");
                            }
                        }
                        // Auto-launch happens only when exactly one result survives the filters,
                        // it is a "SolutionFound", and its link is a non-empty http or https
                        // address. A kept "ProductPage" fallback is not opened automatically
                        // unless it is also a "SolutionFound".
                        if (launchIfOnlyOne && results.Count == 1)
                        {
                            if (!results[0].Uri.Equals(string.Empty) && results[0].SolutionType.Equals(@"SolutionFound") && IsWebUri(results[0].Uri))
                            {
                                // The link is recorded before launching, so SfsLaunchUri matches
                                // what the user sees even when the launch itself fails.
                                SfsLaunchUri = results[0].Uri; // launch methods get called one after the other
                                results[0].LaunchSolution(_launcher, _loghelper);
                            }
                        }
                    }
                    catch (Exception e2)
                    {
                        if (_loghelper != null)
                        {
                            _loghelper.LogException(e2.Message, e2);
                        }
                    }
                }
                catch (Exception e1)
                {
                    if (_loghelper != null)
                    {
                        _loghelper.LogException(e1.Message, e1);
                    }
                }
            }
            else
            {
                if (_loghelper != null)
                {
                    _loghelper.LogError("ProductNumber and ModelName are both null for device = " + device.DisplayName);
                }
            }
            if (_loghelper != null)
            {
                _loghelper.LogExit(device.DisplayName + " had " + device.Status.ToString());
            }
            return results;
        }


        /// <summary>
        /// launch a solution to help the user resolve the generic printer status
        /// </summary>
        /// <param name="device">an instance of IDeviceStatusInfo</param>
        /// <param name="request">selected enumeration from SfsRequest</param>
        /// <param name="solutionsOnly">when true, ignore PageOfLinks w/no results and web lookup</param>
        /// <param name="localizedOnly">when true, ignore results not in current UI Locale</param>
        /// <returns>True if a solution was launched</returns>
        public async Task<bool> LaunchSolution(IDeviceStatusInfo device, SfsRequest request, bool solutionsOnly, bool localizedOnly)
        {

            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            bool result = false;
            if (_loghelper != null)
            {
                _loghelper.LogEnter(device.DisplayName + " has " + device.Status.ToString());
            }
            // launchIfOnlyOne is false so the launch below is the only one.
            List<ISfsSolution> foundSolutions = await GetSolutions(device, request, solutionsOnly, localizedOnly, false);
            if (foundSolutions.Count > 0)
            {
                // This assignment is repeated by LaunchSolution(ISfsSolution), which sets the same
                // value again.
                SfsLaunchUri = foundSolutions[0].Uri;
                result = LaunchSolution(foundSolutions[0]);
            }
            if (_loghelper != null)
            {
                _loghelper.LogExit(device.DisplayName + " had " + device.Status.ToString());
            }
            return result;
        }

        /// <summary>
        /// launch a solution to help the user resolve a specific pending request
        /// </summary>
        /// <param name="device">an instance of IDeviceStatusInfo</param>
        /// <param name="request">selected enumeration from SfsRequest</param>
        /// <param name="solutionsOnly">when true, ignore PageOfLinks w/no results and web lookup</param>
        /// <param name="localizedOnly">when true, ignore results not in current UI Locale</param>
        /// <param name="launchIfOnlyOne">when true, automatically launch the one solution available</param>
        /// <returns>the filtered list of solutions, possibly empty</returns>
        public async Task<List<ISfsSolution>> GetSolutions(IDeviceStatusInfo device, SfsRequest request, bool solutionsOnly, bool localizedOnly, bool launchIfOnlyOne)
        {
            // can't help if we don't have a device info
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            List<ISfsSolution> results = new List<ISfsSolution>();
            if (_loghelper != null)
            {
                _loghelper.LogEnter(device.DisplayName + " has " + device.Status.ToString());
            }

            // SFS relies on either the product number or model name to find useful results, bail out if missing
            if (!string.IsNullOrEmpty(device.ProductNumber) || !string.IsNullOrEmpty(device.ModelName))
            {
                try
                {
                    // build the GET string
                    SfsRequestUri = await GetPartialUriString(device);
                    // use the request type to build up the actual request
                    try
                    {
                        // An indexer miss throws KeyNotFoundException. It is caught here so the
                        // query still goes out without a PrtrIssue.
                        SfsRequestUri = SfsRequestUri + @"&PrtrIssue=" + _requestMap[request];
                    }
                    catch (Exception)
                    {
                        if (_loghelper != null)
                        {
                            _loghelper.LogInfo(LogLevel.Information, @"Sfs PrtrIssue not found : " + request.ToString());
                        }
                    }
                    if (_loghelper != null)
                    {
                        _loghelper.LogInfo(LogLevel.Information, @"SfsRequestUri = " + SfsRequestUri);
                    }

                    // this is a HTTP GET request
                    _httpProvider.InitializeProtocolCapability(new Uri(CommonConventionsPerServer.Singleton.SOLUTION_FINDER_URL), true);
                    _httpProvider.Port = 80;
                    _httpProvider.Timeout = new TimeSpan(0, 0, 30);
                    try
                    {
                        // filter the results
                        JArray jsonArray = JArray.Parse(await(await _httpProvider.GetAsync(SfsRequestUri)).Content.ReadAsStringAsync());
                        if (jsonArray.Count > 0)
                        {
                            if (_loghelper != null)
                            {
                                _loghelper.LogInfo(LogLevel.Information, @"Sfs FoundSolutions Count = " + jsonArray.Count.ToString());
                            }
                            // The same filtering rules apply as in the status overload: items must
                            // pass the type and language filters, and "ProductPage" entries are
                            // kept as a fallback.
                            foreach (JObject item in jsonArray.Children<JObject>())
                            {
                                // assume success until failure is detected
                                bool matchedCriteria = true;
                                SfsSolution sfsSolution = new SfsSolution(item);
                                // check the solutions only constraint
                                if (solutionsOnly && !sfsSolution.SolutionType.Equals(@"SolutionFound"))
                                {
                                    if (_loghelper != null)
                                    {
                                        _loghelper.LogInfo(LogLevel.Information, @"SfsSolutionType = " + sfsSolution.SolutionType);
                                    }
                                    matchedCriteria = false;
                                }
                                // check the localized only constraint
                                if (localizedOnly && !sfsSolution.LanguageCode.Equals(LangCode))
                                {
                                    if (_loghelper != null)
                                    {
                                        _loghelper.LogInfo(LogLevel.Information, @"SfsSolutionLanguageCode = " + sfsSolution.LanguageCode);
                                    }
                                    matchedCriteria = false;
                                }
                                // by judicious filtering, we get the matching false but have the page of links to open
                                if (matchedCriteria)
                                {
                                    results.Add(sfsSolution);
                                }
                                else if (sfsSolution.UriType.Equals(@"ProductPage"))
                                {
                                    results.Add(sfsSolution);
                                }
                            }
                            if (_loghelper != null)
                            {
                                _loghelper.LogInfo(LogLevel.Information, @"Sfs PresentedSolutions Count = " + results.Count.ToString());
                            }
                        }
                        else
                        {
                            if (_loghelper != null)
                            {
                                _loghelper.LogError(@"SFS GetSolutions() failed to parse the jsonResponse");
                            }
                        }
                        // The auto-launch conditions are the same as in the status overload.
                        if (launchIfOnlyOne && results.Count == 1)
                        {
                            if (!results[0].Uri.Equals(string.Empty) && results[0].SolutionType.Equals(@"SolutionFound") && IsWebUri(results[0].Uri))
                            {
                                SfsLaunchUri = results[0].Uri; // launch methods get called one after the other
                                results[0].LaunchSolution(_launcher, _loghelper);
                            }
                        }
                    }
                    catch (Exception e2)
                    {
                        if (_loghelper != null)
                        {
                            _loghelper.LogException(e2.Message, e2);
                        }
                    }
                }
                catch (Exception e1)
                {
                    if (_loghelper != null)
                    {
                        _loghelper.LogException(e1.Message, e1);
                    }
                }
            }
            else
            {
                if (_loghelper != null)
                {
                    _loghelper.LogError("ProductNumber and ModelName are both null for device = " + device.DisplayName);
                }
            }
            if (_loghelper != null)
            {
                _loghelper.LogExit(device.DisplayName + " had " + device.Status.ToString());
            }
            return results;
        }

        /// <summary>
        /// True when the given string is an absolute http or https link.
        /// </summary>
        private static bool IsWebUri(string uri)
        {
            Uri parsed;
            // The null or empty check runs first, so Uri.TryCreate is never reached with an empty
            // value. Relative paths and schemes such as file or mailto return false.
            return !string.IsNullOrEmpty(uri)
                && Uri.TryCreate(uri, UriKind.Absolute, out parsed)
                && (string.Equals(parsed.Scheme, "http", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(parsed.Scheme, "https", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns the SFS REST API URL before extra query string variables are added,
        /// see the SFS API documentation to understand the query string variables.
        /// </summary>
        /// <param name="device">valid instance of class that inherits IDeviceStatusInfo</param>
        /// <returns>the string representing the SFS REST API URL up to but not including the "&"</returns>
        private async Task<string> GetPartialUriString(IDeviceStatusInfo device)
        {
            // ProductNumber takes precedence. ModelName is used only when ProductNumber is null or
            // empty, and callers must ensure at least one of them is present. For example,
            // ProductNumber "X1" over USB with no serial, service ID or firmware gives
            // "/embed/sfs/docl?client=PrtCtrl-01&ProductNumber=X1&PrtrConn=USB&trgt=ts", followed
            // by the environment part.
            string result = ((!string.IsNullOrEmpty(device.ProductNumber))
                ? (@"/embed/sfs/docl?client=PrtCtrl-01&ProductNumber=" + device.ProductNumber)    // preferred
                : (@"/embed/sfs/docl?client=PrtCtrl-01&ProductName=" + device.ModelName));        // diagnostics

            // Optional identifiers are appended only when they are present, so the service never
            // sees empty parameters for them.
            if (!string.IsNullOrEmpty(device.SerialNumber))
            {
                result += (@"&serialNumber=" + device.SerialNumber);
            }
            if (!string.IsNullOrEmpty(device.ServiceId))
            {
                result += (@"&serviceID=" + device.ServiceId);
            }
            // Connection type is always sent. Any non-network connection is reported as USB.
            result += (device.IsNetworkConnected) ? (@"&PrtrConn=NW") : (@"&PrtrConn=USB");
            result += (@"&trgt=ts");

            if (!string.IsNullOrEmpty(device.FirmwareVersion))
            {
                result += (@"&PrtrFW=" + device.FirmwareVersion);
            }

            string partialUri = result;

            // The environment part begins with "&", so it can be appended directly after the
            // device part.
            var env = await GetEnvironmentParameters();
            result = partialUri + env;
            if (_isTestMode)
            {
                // The test flag always comes last, after the environment parameters.
                result += (@"&test=yes"); // for Debug
            }
            return result;
        }

        /// <summary>
        /// Build up the OS, OS Ver. and Localization stuff outside of the matching loop
        /// </summary>
        /// <returns>string with a bunch of name=value pairs separated by ampersands</returns>
        private async Task<string> GetEnvironmentParameters()
        {
            string version = _systemInfo.GetAppVersion(true);
            HP_Platform myPlatformEnum = _systemInfo.GetPlatform();
            string osVersion = await _systemInfo.GetOsVersion();
            // Platforms outside the listed ones are reported as "Unknown", so PrtrOS, which the
            // service requires, is always sent.
            string osName = @"Unknown";
            // Platform result, 
            // which is also required. You must supply either PrtrOS or PrtrOSSelect 
            if (myPlatformEnum == HP_Platform.WINDOWS || myPlatformEnum == HP_Platform.NETCORE)
            {
                osName = @"Win";
            }
            else if (myPlatformEnum == HP_Platform.MAC)
            {
                osName = @"MacOS";
            }
            else if (myPlatformEnum == HP_Platform.IOS)
            {
                osName = @"iOS";
            }
            else if (myPlatformEnum == HP_Platform.ANDROID)
            {
                osName = @"Droid";
            }
            //this is always required
            return @"&lc=" + LangCode + @"&cc=" + CountryCode + @"&PrtrOS=" + osName + @"&PrtrOSVersion=" + osVersion + @"&PrtrVersion=" + version;
        }
    }
}
