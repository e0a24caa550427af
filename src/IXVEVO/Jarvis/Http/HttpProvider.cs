using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.Jarvis.Http
{
    /// <summary>
    /// IHttpProvider and IHttpClient over HttpClient.
    /// </summary>
    public class HttpProvider : IHttpProvider, IHttpClient, IDisposable
    {
        private HttpClient _client;
        private UriBuilder _baseAddress;
        private bool _secure;

        public HttpProvider(ILogHelper logger = null)
        {
            Logger = logger;
            Timeout = TimeSpan.FromSeconds(100);
        }

        public ILogHelper Logger { get; set; }

        public TimeSpan Timeout { get; set; }

        public int Port
        {
            get { return _baseAddress?.Port ?? -1; }
            set
            {
                if (_baseAddress != null)
                {
                    _baseAddress.Port = value;
                }
            }
        }

        public bool ExpectContinueHeader { get; set; }

        public bool IsSecure
        {
            get { return _secure; }
            set
            {
                if (_secure != value)
                {
                    _secure = value;
                    _client?.Dispose();
                    _client = null;
                }
            }
        }

        private HttpClient Client
        {
            get
            {
                if (_client == null)
                {
                    // A redirect comes back to the caller, which reads its Location itself.
                    var handler = new HttpClientHandler { AllowAutoRedirect = false };
                    if (_secure)
                    {
                        handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true;
                    }
                    _client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
                }
                return _client;
            }
        }

        public void InitializeProtocolCapability(Uri uri, bool allowRedirect)
        {
            _baseAddress = new UriBuilder(uri.Scheme, uri.Host, uri.Port);
            IsSecure = allowRedirect;
        }

        public void InitializeProtocolCapability(string url, bool allowRedirect)
        {
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                InitializeProtocolCapability(uri, allowRedirect);
            }
        }

        public void InitializeProtocolCapability(DeviceInfo device)
        {
            InitializeProtocolCapability(new Uri("http://" + (string.IsNullOrEmpty(device.IpAddress) ? device.HostName : device.IpAddress)), false);
        }

        public bool IsInitialized => _baseAddress != null;

        public List<string> UserAgentHeader { get; set; } = new List<string>();

        public IDictionary<string, string> DefaultRequestHeaders { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public KeyValuePair<string, string> AuthorizationHeader { get; set; }

        public void AddDefaultRequestHeader(string name, string value)
        {
            DefaultRequestHeaders[name] = value;
        }

        public IHttpContent CreateContent(string content)
        {
            return new HttpContent(new StringContent(content ?? string.Empty));
        }

        public IHttpContent CreateContent(byte[] content)
        {
            return new HttpContent(new ByteArrayContent(content));
        }

        public Task<IHttpResponseMessage> GetAsync(string resource)
        {
            return SendAsync(HttpMethod.Get, ToUri(resource), null, CancellationToken.None, default(TimeSpan));
        }

        public Task<IHttpResponseMessage> GetAsync(Uri uri, CancellationToken cancellationToken = default(CancellationToken), TimeSpan timeout = default(TimeSpan))
        {
            return SendAsync(HttpMethod.Get, uri, null, cancellationToken, timeout);
        }

        public Task<IHttpResponseMessage> PostAsync(string resource, IHttpContent content, CancellationToken cancellationToken = default(CancellationToken), TimeSpan timeout = default(TimeSpan))
        {
            return SendAsync(HttpMethod.Post, ToUri(resource), content, cancellationToken, timeout);
        }

        public Task<IHttpResponseMessage> PostAsync(Uri uri, IHttpContent content, CancellationToken cancellationToken = default(CancellationToken), TimeSpan timeout = default(TimeSpan))
        {
            return SendAsync(HttpMethod.Post, uri, content, cancellationToken, timeout);
        }

        public Task<IHttpResponseMessage> PutAsync(string resource, IHttpContent content, CancellationToken cancellationToken = default(CancellationToken), TimeSpan timeout = default(TimeSpan))
        {
            return SendAsync(HttpMethod.Put, ToUri(resource), content, cancellationToken, timeout);
        }

        public Dictionary<string, string> ParseUriQuery(Uri uri)
        {
            var query = HttpUtility.ParseQueryString(uri.Query);
            return query.AllKeys.Where(k => k != null).ToDictionary(k => k, k => query[k]);
        }

        private Uri ToUri(string resource)
        {
            var uri = new Uri(resource, UriKind.RelativeOrAbsolute);
            if (uri.IsAbsoluteUri)
            {
                return uri;
            }
            if (_baseAddress == null)
            {
                throw new InvalidOperationException("InitializeProtocolCapability must set the server before a relative resource is asked for.");
            }
            return new Uri(_baseAddress.Uri, resource);
        }

        private async Task<IHttpResponseMessage> SendAsync(HttpMethod method, Uri uri, IHttpContent content, CancellationToken cancellationToken, TimeSpan timeout)
        {
            Logger?.LogInfo(LogLevel.Debug, $"{method} {uri}");
            var request = new HttpRequestMessage(method, uri) { Content = (content as HttpContent)?.Content };
            request.Headers.ExpectContinue = ExpectContinueHeader;
            foreach (var header in DefaultRequestHeaders)
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            foreach (var product in UserAgentHeader)
            {
                request.Headers.UserAgent.TryParseAdd(product);
            }
            if (!string.IsNullOrEmpty(AuthorizationHeader.Key))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue(AuthorizationHeader.Key, AuthorizationHeader.Value);
            }
            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                timeoutSource.CancelAfter(timeout > TimeSpan.Zero ? timeout : Timeout);
                var response = await Client.SendAsync(request, timeoutSource.Token);
                Logger?.LogInfo(LogLevel.Debug, $"{method} {uri}: {(int)response.StatusCode}");
                return new HttpResponseMessage(response);
            }
        }

        public void Dispose()
        {
            _client?.Dispose();
        }
    }
}
