/*
 * Sets up four generated REST clients (session, vault, Tenzing and Mosaic) and wraps the calls
 * made through them. During construction each client gets a base URL from the
 * CommonConventionsPerServer singleton and a fixed timeout. Callers then fetch Tenzing repository
 * capabilities with a bearer token, fetch Mosaic service features for the current locale, and mark
 * the selected device as OCR-capable from Mosaic printer features. They can also download a
 * resource into a storage folder. The timeout and client properties act on the same client fields
 * the fetch methods use, so a change affects every later call.
 */
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.MosaicService;
using IXVEVO.SmartTasks;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TenzingApiException = IXVEVO.SmartTasks.ApiException;
using MosaicApiException = IXVEVO.MosaicService.ApiException;

namespace IXVEVO.ExtensionsVm.SmartTasks.Utils
{
    public class SmartTaskHelper : ISmartTaskHelper
    {
        public const string TENZING_VERSION = "1.0.0";

        private readonly IHPSystemUtilities _sysUtils;
        private readonly IHPFileSystem _fileSystem;
        /// <summary>
        /// Not readonly, so the matching public property can swap in another client after
        /// construction.
        /// </summary>
        private VaultSwaggerClient _vaultSwaggerClient;
        private TenzingSwaggerClient _tenzingSwaggerClient;
        private SessionsSwaggerClient _sessionSwaggerClient;
        private readonly MosaicSwaggerClient _mosaicSwaggerClient;
        /// <summary>
        /// Kept apart from the Mosaic client so GetSaveByteArray can issue a plain GET to any
        /// absolute resource URI.
        /// </summary>
        private readonly IHttpProvider _mosaicHttpProvider;
        private readonly ILogHelper _logger;

        /// <summary>
        /// Each client is created and then initialized with a null base URI, so its protocol setup
        /// uses the conventions URL just assigned to it. The session client shares the vault HTTP
        /// provider rather than having its own.
        /// </summary>
        public SmartTaskHelper(IHttpProvider vaultHttpProvider, IHttpProvider tenzingHttpProvider,
            IHttpProvider mosaicHttpProvider, IHPSystemUtilities sysUtil, IHPFileSystem fileSystem, ILogHelper logger)
        {
            _logger = logger;
            _sysUtils = sysUtil;
            _fileSystem = fileSystem;

            _mosaicHttpProvider = mosaicHttpProvider;

            _vaultSwaggerClient = new VaultSwaggerClient(vaultHttpProvider);
            InitializeVaultService(null);

            _tenzingSwaggerClient = new TenzingSwaggerClient(tenzingHttpProvider);
            InitializeTenzingService(null);

            _sessionSwaggerClient = new SessionsSwaggerClient(vaultHttpProvider);
            InitializeSessionService(null);

            _mosaicSwaggerClient = new MosaicSwaggerClient(mosaicHttpProvider);
            InitializeMosaicService(null);
        }

        /// <summary>
        /// The four timeout properties read 0 when their client is null and ignore writes in that
        /// case. The Initialize methods set them to 20 seconds, or 30 for Tenzing.
        /// </summary>
        public TimeSpan SessionServiceTimeout
        {
            get { return _sessionSwaggerClient?.Timeout ?? TimeSpan.Zero; }
            set
            {
                if (_sessionSwaggerClient != null)
                {
                    _sessionSwaggerClient.Timeout = value;
                }
            }
        }

        public TimeSpan TenzingServiceTimeout
        {
            get { return _tenzingSwaggerClient?.Timeout ?? TimeSpan.Zero; }
            set
            {
                if (_tenzingSwaggerClient != null)
                {
                    _tenzingSwaggerClient.Timeout = value;
                }
            }
        }

        public TimeSpan VaultServiceTimeout
        {
            get { return _vaultSwaggerClient?.Timeout ?? TimeSpan.Zero; }
            set
            {
                if (_vaultSwaggerClient != null)
                {
                    _vaultSwaggerClient.Timeout = value;
                }
            }
        }

        public TimeSpan MosaicServiceTimeout
        {
            get { return _mosaicSwaggerClient?.Timeout ?? TimeSpan.Zero; }
            set
            {
                if (_mosaicSwaggerClient != null)
                {
                    _mosaicSwaggerClient.Timeout = value;
                }
            }
        }

        /// <summary>
        /// Replacement only takes effect when a client already exists. If the field is null, the
        /// assignment is silently dropped and the getter keeps returning null. The vault and
        /// Tenzing properties below follow the same rule.
        /// </summary>
        public SessionsSwaggerClient SessionSwaggerClient
        {
            get { return _sessionSwaggerClient; }
            set
            {
                if (_sessionSwaggerClient != null)
                {
                    _sessionSwaggerClient = value;
                }
            }
        }

        public VaultSwaggerClient VaultSwaggerClient
        {
            get { return _vaultSwaggerClient; }
            set
            {
                if (_vaultSwaggerClient != null)
                {
                    _vaultSwaggerClient = value;
                }
            }
        }

        public TenzingSwaggerClient TenzingSwaggerClient
        {
            get { return _tenzingSwaggerClient; }
            set
            {
                if (_tenzingSwaggerClient != null)
                {
                    _tenzingSwaggerClient = value;
                }
            }
        }

        /// <summary>
        /// BaseUrl is always reset from the conventions URL with "v1" appended. A non-null baseUri
        /// only changes the URI logged and passed to protocol setup, not the client's BaseUrl.
        /// </summary>
        public void InitializeSessionService(string baseUri)
        {
            //hack for session service!
            _sessionSwaggerClient.BaseUrl = CommonConventionsPerServer.Singleton.AVATAR_SESSIONSVC_URL + "v1";
            _logger?.LogEnter("baseUri/BaseUrl passed in:" + (baseUri ?? _sessionSwaggerClient.BaseUrl));
            // A baseUri that is not an absolute URI string makes the Uri constructor throw here,
            // before the timeout is applied.
            _sessionSwaggerClient.Client.InitializeProtocolCapability(new Uri(baseUri ?? _sessionSwaggerClient.BaseUrl),
                true);
            // Goes through the property, so the 20-second value is stored on the client the field
            // holds at this point.
            SessionServiceTimeout = TimeSpan.FromSeconds(20);
            _logger?.LogExit("InitializeSessionService: Initialization of sesion service done");
        }

        public void InitializeVaultService(string baseUri)
        {
            // Unlike the session and Tenzing clients, no version segment is appended, so the
            // conventions value is used as is.
            _vaultSwaggerClient.BaseUrl = CommonConventionsPerServer.Singleton.VAULT_BASE_URL;
            _logger?.LogEnter("baseUri/BaseUrl passed in:" + (baseUri ?? _vaultSwaggerClient.BaseUrl));
            _vaultSwaggerClient.Client.InitializeProtocolCapability(new Uri(baseUri ?? _vaultSwaggerClient.BaseUrl),
                true);
            VaultServiceTimeout = TimeSpan.FromSeconds(20.0);
            _logger?.LogExit("InitializeVaultService: Initialization of vault service done");
        }

        public void InitializeTenzingService(string baseUri)
        {
            _tenzingSwaggerClient.BaseUrl = CommonConventionsPerServer.Singleton.JEES_BASE_URL + "v1";
            _logger?.LogEnter("baseUri/BaseUrl passed in:" + (baseUri ?? _tenzingSwaggerClient.BaseUrl));
            _tenzingSwaggerClient.Client.InitializeProtocolCapability(
                new Uri(baseUri ?? _tenzingSwaggerClient.BaseUrl), true);
            TenzingServiceTimeout = TimeSpan.FromSeconds(30.0);
            _logger?.LogExit("InitializeTenzingService: Initialization of tenzing service done");
        }

        /// <summary>
        /// Private and called only from the constructor. It sets the timeout directly because no
        /// Mosaic timeout setter exists on this path, and no public property exposes this client.
        /// </summary>
        private void InitializeMosaicService(string baseUri)
        {
            _mosaicSwaggerClient.BaseUrl = CommonConventionsPerServer.Singleton.MOSAIC_SERVICE_URL;
            _logger?.LogEnter("InitializeMosaicService: baseUri passed in:" + (baseUri ?? _mosaicSwaggerClient.BaseUrl));
            _mosaicSwaggerClient.Client.InitializeProtocolCapability(new Uri(baseUri ?? _mosaicSwaggerClient.BaseUrl),
                true);
            _mosaicSwaggerClient.Timeout = TimeSpan.FromSeconds(20.0);
            _logger?.LogExit("InitializeMosaicService: Initialization of mosaic service done");
        }

        /// <summary>
        /// Fills the caller's collection in place, so any bound view sees the clear and the
        /// re-adds. Nothing is returned. A non-200 status leaves the collection untouched and just
        /// logs the exit.
        /// </summary>
        public async Task GetTenzingCapabilitiesFromDiscoveryService(ILogonService logonService,
            ObservableCollection<SupportedRepositoryCapability> tenzingCapabilities)
        {
            _logger?.LogEnter("Enter GetTenzingCapabilitiesFromDiscoveryService");
            try
            {
                // The caller's access code is sent as a bearer token. An empty code still yields
                // the header value "Bearer ".
                var resp =
                    await
                        _tenzingSwaggerClient.CapabilitiesAsync("Bearer " + logonService.AccessCode);
                
                // Requires at least one repository entry. A 200 response with a null or empty list
                // falls to the branch below and keeps the old contents.
                if (resp.StatusCode == 200 && resp.Result != null && resp?.Result?.SupportedConfig?.Repositories?.Any() == true)
                {
                    if (tenzingCapabilities != null)
                    {
                        // Cleared only once a non-empty result is in hand, so a failed or empty
                        // call never wipes previously loaded capabilities.
                        tenzingCapabilities?.Clear();

                        foreach (var r in resp.Result.SupportedConfig.Repositories)
                        {
                            if (r!=null)
                                tenzingCapabilities.Add(new SupportedRepositoryCapability()
                                {
                                    Type = r.Type,
                                    IsAuthorized = r.IsAuthorized,
                                    SubFoldersSupported = r.SubFoldersSupported,
                                    SupportedInputFileTypes = r.SupportedInputFileTypes,
                                });
                        }

                        // Null entries are skipped here too, so the logged list matches what was
                        // added, for example "A, B" for two non-null repositories of types A and
                        // B.
                        string repositories = string.Join(", ",
                            resp.Result.SupportedConfig.Repositories.Where(r => r != null).Select(r => r.Type));
                        _logger?.LogInfo(LogLevel.INFORM, "GetTenzingCapabilitiesFromDiscoveryService : repositories supported " + repositories);
                    }
                }
                else if (resp.StatusCode == 200 && resp.Result != null)
                {
                    _logger?.LogInfo(LogLevel.INFORM, "GetTenzingCapabilitiesFromDiscoveryService : discovery service returns empty capabilities");
                }
            }
            catch (TenzingApiException apiEx)
            {
                _logger.LogException("Swagger exception while getting tenzing capabilities", apiEx);
                // Each handler logs the failure and rethrows it unchanged. The caller still sees
                // the original exception type, including cancellation from a timeout.
                throw;
            }
            catch (TaskCanceledException)
            {
                _logger.LogError("Task canceled error while getting tenzing capabilities");
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogException("Exception while getting tenzing capabilities", ex);
                throw;
            }
            // Reached on every path that does not throw, including non-200 responses.
            _logger.LogExit("Exit GetTenzingCapabilitiesFromDiscoveryService");
        }

        public async Task<ObservableCollection<ServiceFeature>> GetServiceFeaturesFromMosaicService()
        {
            _logger?.LogEnter("Enter GetServiceFeaturesFromMosaicService");
            try
            {
                var region = _sysUtils.SystemInfo.GetCurrentRegion();
                var language = _sysUtils.SystemInfo.GetCurrentLanguage();

                // The locale is joined with a hyphen, so language "en" and region "US" give
                // "en-US".
                var resp =
                   await
                       _mosaicSwaggerClient.ServiceFeaturesAsync(ServiceName.Tenzing, language + "-" + region,
                           CommonConventionsPerServer.Singleton.MOSAIC_CLIENT_ID);

                // The result is copied into a new collection, so callers get their own instance
                // rather than the client's.
                if (resp.StatusCode == 200 && resp.Result != null)
                {
                    _logger.LogExit("Exit GetServiceFeaturesFromMosaicService with success");
                    return new ObservableCollection<ServiceFeature>(resp.Result);
                }
            }
            catch (MosaicApiException apiEx)
            {
                _logger.LogException("Swagger exception while getting service features from Mosaic", apiEx);
                throw;
            }
            catch (TaskCanceledException)
            {
                _logger.LogError("Task canceled error while getting service features from Mosaic");
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogException("Exception while getting service features from Mosaic", ex);
                throw;
            }

            _logger.LogExit("Exit GetServiceFeaturesFromMosaicService");
            // A response that is not 200, or one with a null result, returns null rather than
            // throwing, so callers must check for null.
            return null;
        }

        /// <summary>
        /// Only switches IsOcrSupported on. A device already marked stays marked even if the
        /// response no longer lists OCR. A null device is logged and returns without any request.
        /// </summary>
        public async Task SetPrinterFeaturesFromMosaicService(DeviceDataContract currentDevice)
        {
            _logger?.LogEnter("Enter SetPrinterFeaturesFromMosaicService");
            if (currentDevice == null)
            {
                _logger?.LogError("SetPrinterFeaturesFromMosaicService: Need to select a device for this operation");
                return;
            }
            try
            {
                var region = _sysUtils.SystemInfo.GetCurrentRegion();
                var language = _sysUtils.SystemInfo.GetCurrentLanguage();

                // Only the current device's model is queried, as a one-element list.
                List<string> models = new List<string> {currentDevice.ModelName};

                // This call joins the locale with an underscore ("en_US" for "en" and "US"),
                // unlike the hyphen used for service features.
                var resp =
                    await
                        _mosaicSwaggerClient.PrinterFeaturesAsync(models, language + "_" + region,
                            CommonConventionsPerServer.Singleton.MOSAIC_CLIENT_ID);
                if (resp.StatusCode == 200 && resp.Result != null)
                {
                    // Every feature of every returned printer is checked, so an OCR entry on any
                    // printer in the response marks the device.
                    foreach (PrinterFeature printer in resp.Result.ToList())
                    {
                        foreach (PrinterFeatureItem item in printer.Features.ToList())
                        {
                            // Compares against the enum member name "Ocr" with ordinal,
                            // case-sensitive string equality, so "OCR" would not match.
                            if (item.FeatureName.Equals(
                                Enum.GetName(typeof(PrinterFeatureItemFeatureName), PrinterFeatureItemFeatureName.Ocr)
                                )
                            )
                            {
                                currentDevice.IsOcrSupported = true;
                         }
                        }
                    }
                }
            }
            catch (MosaicApiException apiEx)
            {
                _logger.LogException("Swagger exception while setting printer features from mosaic", apiEx);
                throw;
            }
            catch (TaskCanceledException)
            {
                _logger.LogError("Task canceled while setting printer features from mosaic");
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogException("Exception while setting printer features from mosaic", ex);
                throw;
            }
            _logger.LogExit("Exit SetPrinterFeaturesFromMosaicService");
        }

        /// <summary>
        /// Downloads the resource through the Mosaic HTTP provider and writes its bytes to a new
        /// file in the given folder. It returns the file's path as a Uri. It returns null when
        /// there is no provider, the body is missing or empty, or any step throws.
        /// </summary>
        public async Task<Uri> GetSaveByteArray(Uri resourceUri, IHPFolder stgFolder, string filename)
        {
            _logger?.LogEnter("GetSaveByteArray");
            // Without a Mosaic provider, nothing is fetched and the method returns null.
            if (_mosaicHttpProvider != null)
            {
                try
                {
                    using (var resp = await _mosaicHttpProvider.GetAsync(resourceUri, CancellationToken.None)
                            .ConfigureAwait(false))
                    {
                        _logger?.LogInfo(LogLevel.INFORM, " GetSaveByteArray before EnsureSuccessStatusCode");
                        // Throws on a non-success status. The catch below logs that exception and
                        // the method returns null.
                        resp.EnsureSuccessStatusCode();

                        if (resp.Content != null)
                        {
                            var byteArrayResponse = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                            // A zero-length body creates no file, so an empty download leaves the
                            // folder unchanged.
                            if (byteArrayResponse.Length > 0)
                            {
                                // The file name comes from the caller unchanged. What happens when
                                // it already exists depends on the folder's CreateFileAsync.
                                var file =
                                    await
                                        stgFolder.CreateFileAsync(filename).ConfigureAwait(false);
                                if (file != null)
                                {
                                    _logger?.LogInfo(LogLevel.INFORM,
                                        " GetSaveByteArray file created " + filename);
                                }
                                // The stream is disposed before CloseAsync runs, so the write is
                                // finished before the file is closed.
                                using (var fs = await file.OpenAsync().ConfigureAwait(false))
                                {
                                    if (fs != null)
                                    {
                                        await fs.WriteAsync(byteArrayResponse, 0, byteArrayResponse.Length)
                                            .ConfigureAwait(false);
                                    }
                                }
                                await file.CloseAsync();
                                _logger?.LogExit(" GetSaveByteArray returns " + file.Path);

                                // The returned Uri is built from the stored file path, not from
                                // the source resource URI.
                                return new Uri(file.Path);
                            }
                            else
                            {
                                _logger?.LogInfo(LogLevel.INFORM, " GetSaveByteArray response.Length is <= 0");
                            }
                        }
                        else
                        {
                            _logger?.LogInfo(LogLevel.INFORM, " GetSaveByteArray resp.Content is null");
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Every failure is logged and swallowed here, including HTTP and file errors,
                    // so callers see only a null result.
                    _logger?.LogException(
                        "baseCommunication GetSaveByteArray threw exception (check proxy settings) ", exc);
                }
            }

            _logger?.LogExit(" GetSaveByteArray returns null");
            return null;
        }
    }
}
