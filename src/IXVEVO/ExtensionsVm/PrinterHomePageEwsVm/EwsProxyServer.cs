/*
 * Runs a loopback-only HTTP proxy that relays browser requests to a printer's embedded web server
 * through an IHttpProvider and writes each reply back to the socket. A long-running accept loop
 * hands every connection to ProcessRequest on the thread pool. ProcessRequest reads the raw
 * request text through RequestFunc, parses the request line and headers, and forwards GET, PUT or
 * POST. Cacheable GET resources are served from a per-model, per-language folder in local storage
 * when both a header file and a body file exist, and are stored there after each relay. A request
 * that looks like a TLS handshake raises ReceivedHttpsRequest instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using System.IO;
using IXVEVO.Jarvis.SysUtils;

namespace IXVEVO.ExtensionsVm.PrinterHomePageEwsVm
{
    /// <summary>
    /// Primitive http proxy for caching EWS resources for when the device is not available.
    /// </summary>
    public sealed class EwsProxyServer
    {
        /// <summary>
        /// Interface sufficient for what this proxy calls;  primarily for unit testing.
        /// </summary>
        public interface ITcpClient : IDisposable
        {
            /// <summary>
            /// The proxy only needs the stream of an accepted connection and its disposal, so
            /// anything with these two members can stand in for a real socket.
            /// </summary>
            Stream GetStream();
        }

        /// <summary>
        /// Client side case which adapts framework's TcpClient class to our interface.
        /// </summary>
        private class TcpClientFacade : ITcpClient
        {
            /// <summary>
            /// Dispose and GetStream forward straight to this client, so disposing the facade
            /// closes the connection.
            /// </summary>
            private readonly TcpClient _backObject;

            private TcpClientFacade(TcpClient socket)
            {
                _backObject = socket;
            }

            public void Dispose()
            {
                _backObject.Dispose();
            }

            public Stream GetStream()
            {
                return _backObject.GetStream();
            }

            /// <summary>
            /// Create and return an facade representing the given object.
            /// </summary>
            /// <param name="socket">object to wrap with the returned facade.</param>
            /// <returns>facade object representing the given object.</returns>
            public static TcpClientFacade Create(TcpClient socket)
            {
                // Construction is private, so this factory is the only way to get a facade; it
                // adds no checks, and a null client only fails later when a member is used.
                return new TcpClientFacade(socket);
            }
        }

        /// <summary>
        /// Interface sufficient for what this proxy calls;  primarily for unit testing.
        /// </summary>
        public interface ITcpListener
        {
            void Start();

            void Stop();

            /// <summary>
            /// Returns null instead of throwing once the listener has been shut down, which
            /// ListenerOnConnectionReceived treats as no connection.
            /// </summary>
            Task<ITcpClient> AcceptSocketAsync();
        }

        /// <summary>
        /// Server side case which adapts framework's TcpListener class to our interface.
        /// </summary>
        private class TcpListenerFacade : ITcpListener
        {
            private readonly TcpListener _backObject;

            private TcpListenerFacade(TcpListener listener)
            {
                _backObject = listener;
            }

            /// <summary>
            /// Create and return an facade representing the given object.
            /// </summary>
            /// <param name="listener">object to wrap with the returned facade.</param>
            /// <returns>facade object representing the given object.</returns>
            public static TcpListenerFacade Create(TcpListener listener)
            {
                return new TcpListenerFacade(listener);
            }

            public void Start()
            {
                _backObject.Start();
            }

            public void Stop()
            {
                _backObject.Stop();
            }

            public async Task<ITcpClient> AcceptSocketAsync()
            {
                try
                {
                    Socket socket = await _backObject.AcceptSocketAsync();
                    // The accepted raw Socket is placed into a new TcpClient through its Client
                    // property, so the same TcpClientFacade type serves both sides.
                    return TcpClientFacade.Create(new TcpClient { Client = socket });
                }
                catch (ObjectDisposedException)
                {
                    // An ObjectDisposedException here means Stop ran while the accept was pending;
                    // returning null lets the loop in CreateListener continue and re-check
                    // _listenerConnected.
                    return null;
                }
            }
        }

        /// <summary>
        /// True once the listener has started; it keeps CreateListener from starting twice and
        /// keeps the accept loop running until Dispose clears it.
        /// </summary>
        private bool _listenerConnected;
        /// <summary>
        /// Supplies the model name for cache folders, the address and connection state for script
        /// rewriting, and the values copied into DeviceInfo on every request.
        /// </summary>
        private readonly DeviceDataContract _device;
        private readonly ILogHelper _logger;

        /// <summary>
        /// Raised from ProcessRequest when an unparseable request starts like a TLS handshake,
        /// meaning a client spoke https to this plain-HTTP port.
        /// </summary>
        public event EventHandler ReceivedHttpsRequest;

        /// <summary>
        /// The loopback port the default listener binds to; InitializeHttpProvider also puts it in
        /// the forwarded Host header.
        /// </summary>
        public const int PROXYPORT = 15698;

        /// <summary>
        /// Compared against LastError.HResult of a response to decide whether a GET, PUT or POST is
        /// repeated once on the UI thread.
        /// </summary>
        private const int AccessDeniedHResult = -2147023728;

        /// <summary>
        /// Set when Start is called to allow detecting when listener is connected.
        /// </summary>
        readonly ITcpListener _listener;
        /// <summary>
        /// When set, every accepted connection is replaced by this client before processing.
        /// </summary>
        private readonly ITcpClient _socketMock;
        readonly IHttpProvider _httpProvider;
        private readonly IHPFileSystem _fileSystem;

        /// <summary>
        /// Overwritten by each relayed response with its body as received, before decompression or
        /// script rewriting; with concurrent requests it holds whichever reached that point last.
        /// </summary>
        public string ResponseString { get; set; }

        /// <summary>
        /// Gets or sets the function to use to read things over the network.
        /// </summary>
        public Func<ITcpClient, Task<string>> RequestFunc { get; set; }

        /// <summary>
        /// list of extensions which should be cached on disk
        /// </summary>
        readonly List<string> _shouldCacheList = new List<string>()
                                                 {
                                                     ".css",
                                                     ".htf",
                                                     ".png",
                                                     ".gif",
                                                     ".jpg",
                                                     ".json",
                                                     "cap.xml",
                                                     ".ttf"
                                                 };

        /// <summary>
        /// Default RequestFunc: copies whatever StreamData reads in one pass into memory and
        /// decodes it as UTF-8; a failed read yields an empty string, which ProcessRequest rejects
        /// as unparseable.
        /// </summary>
        private async Task<string> Request(ITcpClient socket)
        {
            var request = "";
            var strm = socket.GetStream();
            using (var memStrm = new MemoryStream())
            using (var stringWriter = new StreamWriter(memStrm))
            {
                if (await StreamData(strm, stringWriter))
                {
                    // StreamData wrote through writer.BaseStream and flushed, so memStrm already
                    // holds every byte; ToArray runs before the using blocks dispose the stream.
                    request += Encoding.UTF8.GetString(memStrm.ToArray(), 0, (int)memStrm.Length);
                }
            }
            return request;
        }

        /// <summary>
        /// Construct a proxy instance
        /// </summary>
        /// <param name="device">device data object whose EWS server is to be proxied.</param>
        /// <param name="logger">logger object to use for logging</param>
        /// <param name="hpFileSystem">filesystem to use for caching</param>
        public EwsProxyServer(DeviceDataContract device, ILogHelper logger, IHPFileSystem hpFileSystem,
            IHttpProvider httpProvider = null, ITcpListener listener = null, ITcpClient socket = null)
        {
            _device = device;
            _logger = logger;
            _httpProvider = httpProvider;
            // Without an injected listener, the proxy binds to the loopback address only, so only
            // local clients can connect on PROXYPORT.
            _listener = listener ?? TcpListenerFacade.Create(new TcpListener(IPAddress.Loopback, PROXYPORT));
            _socketMock = socket;
            _fileSystem = hpFileSystem;
            // Listening starts inside the constructor, so the proxy accepts connections as soon as
            // the object exists.
            CreateListener();
        }

        private void CreateListener()
        {
            if (_listenerConnected == false)
            {
                // Assigned here, so any other reader has to be set after construction;
                // ProcessRequest calls it per request.
                RequestFunc = Request;

                // If Start throws, for example because the port is in use, the exception is
                // discarded and _listenerConnected stays false, so no accept loop runs.
                try
                {
                    _listener.Start();

                    // Set before the loop task starts, because the loop exits at once if it sees
                    // false.
                    _listenerConnected = true;
                    // A LongRunning task keeps the accept loop off the normal pool queue; each
                    // accepted client is handed off without awaiting, so one slow request does not
                    // hold up the next accept.
                    Task.Factory.StartNew(async () =>
                    {
                        while (_listenerConnected)
                        {
                            // Wait for a client to connect in a non-blocking way 
                            ITcpClient socket = await _listener.AcceptSocketAsync();
                            ListenerOnConnectionReceived(socket);
                        }
                    }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default).ConfigureAwait(false);
                }
                catch (Exception)
                {
                }
            }
        }

        public void Dispose()
        {
            // Cleared before Stop so that when the pending accept returns null the loop sees false
            // and ends instead of accepting again.
            _listenerConnected = false;
            _listener.Stop();
        }
        private bool ShouldCache(string resource)
        {
            // Lowercases first, then tests the suffixes in _shouldCacheList: "/img/Logo.PNG"
            // becomes "/img/logo.png", ends with ".png" and is cacheable; "cap.xml" is a plain
            // suffix, so any name ending in it matches while other .xml files do not.
            var tlr = resource.ToLower();
            return _shouldCacheList.Any(tlr.EndsWith);
        }
        private static bool StaysInCacheFolder(string cachePath, string cacheFileName)
        {
            // An empty file name, as for "/" or a path ending in "/", has nothing to store under,
            // so it is never cached.
            if (string.IsNullOrEmpty(cacheFileName))
            {
                return false;
            }
            // Both separators are split on, because cachePath uses backslashes while the file-name
            // part comes from the URL.
            var segments = (cachePath + "\\" + cacheFileName).Split('/', '\\');
            // Rejects any segment made only of dots and spaces, such as "..", "." or " . ", so a
            // resource like "/css/../../x.css" cannot place cache files outside the model and
            // language folder; empty segments from doubled separators are allowed.
            return !segments.Any(s => s.Length > 0 && s.Trim(' ', '.').Length == 0);
        }
        private async Task<bool> StreamData(Stream input, StreamWriter writer)
        {
            try
            {
                // Copies input to the writer's underlying stream in 5024-byte reads, bypassing the
                // writer's text encoding so the bytes pass through unchanged.
                int read = -1;
                byte[] buffer = new byte[5024];
                bool bDone = false;
                while (!bDone)
                {
                    read = await input.ReadAsync(buffer, 0, buffer.Length);
                    if (read > 0)
                    {
                        writer.BaseStream.Write(buffer, 0, read);
                    }
                    // A short read ends the copy: with 12000 bytes pending the reads return 5024,
                    // 5024 and 1952, and the third stops the loop; a zero-byte read stops it too.
                    // Data arriving after that stays unread, which is why ProcessRequest calls
                    // RequestFunc again for the rest of a body.
                    if (read < 5024)
                    {
                        bDone = true;
                    }
                }
                await writer.FlushAsync();
                return true;
            }

            catch (Exception e )
            {
                // Errors are logged and reported as false; for Request that means an empty string,
                // while the cache-replay path ignores the result.
                _logger.LogInfo(LogLevel.Error, "Exception in StreamData: " + e.Message);
            }
            return false;
        }
        public void ListenerOnConnectionReceived(ITcpClient args)
        {
            if (args == null)
            {
                return;
            }
            try
            {
                // Handle connection message
                var socket = args;
                if (_socketMock != null)
                {
                    // The injected client replaces the accepted one, which is then neither read
                    // nor disposed here.
                    socket = _socketMock;
                }
                // ProcessRequest is not awaited; its result and any exception it throws stay in
                // the discarded task, and the catch below only sees errors raised while scheduling
                // it.
                Task.Run(() => ProcessRequest(socket)).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogInfo(LogLevel.Error,
                    "Exception during ListenerOnConnectionReceived: " + e.Message);
            }
        }
        private byte[] ReplaceBytes(byte[] src, string replace, string replacewith)
        {
            // Works on hex text: BitConverter turns bytes into pairs joined by dashes, like
            // "41-42". Every byte is two hex digits followed by a dash, so a pattern built the
            // same way can only match on byte boundaries, and a UTF-8 substring is replaced
            // exactly.
            var str = BitConverter.ToString(src);
            var strReplace = BitConverter.ToString(Encoding.UTF8.GetBytes(replace));
            var strReplaceWith = BitConverter.ToString(Encoding.UTF8.GetBytes(replacewith));
            str = str.Replace(strReplace, strReplaceWith);
            // After replacement the dashes are removed and every two hex digits become one byte
            // again: "41-42" gives "4142", then bytes 0x41 and 0x42. Each match changes the length
            // by the byte-length difference of the two strings.
            str = str.Replace("-", "");

            var length = str.Length;
            var bytes = new byte[length / 2];
            for (var i = 0; i < length; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(str.Substring(i, 2), 16);
            }
            return bytes;
        }
        private string GetRequestLanguage(string cookie)
        {
            // Takes the value after the first "lang=": for "sid=7; lang=fr; theme=x" the next ";"
            // bounds the value and "fr" is returned; "a=1; lang=de" with no later ";" takes the
            // rest of the string. A missing key, an empty value or a null or empty cookie gives
            // null, which ProcessRequest turns into "default".
            if (!string.IsNullOrEmpty(cookie))
            {
                string requestedLanguage = "";
                int idx = cookie.IndexOf("lang=");
                if (idx == -1)
                {
                    return null;
                }
                int idx2 = cookie.IndexOf(";", idx);
                if (idx2 != -1)
                {
                    requestedLanguage = cookie.Substring(idx + 5,(idx2 - (idx + 5)));
                }
                else
                {
                    requestedLanguage = cookie.Substring(idx + 5);
                }
                if (string.IsNullOrEmpty(requestedLanguage))
                {
                    return null;
                }
                return requestedLanguage;
            }
            return null;
        }
        /// <summary>
        ///  Process a request coming from web client. Normalize request to send to EWSServer, return result.
        /// </summary>
        /// <param name="socket"></param>
        /// <returns></returns>
        public async Task<bool> ProcessRequest(ITcpClient socket)
        {
            bool normalExitProcessRequest = true;
            using (var sock = socket)
            {
                // A failed read gives an empty string here, which has no request line and takes
                // the unparseable branch below.
                var fullRequest = await RequestFunc(sock);
                _logger.LogInfo(LogLevel.All, "Received request of " + fullRequest.Length + " characters");

                // The request line is everything before the first CRLF, and headerEnd is where the
                // blank line ending the headers starts; both must exist for the request to be
                // handled.
                var requestLine = ParseToEol(fullRequest, 0);
                var headerEnd = fullRequest.IndexOf("\r\n\r\n", StringComparison.Ordinal);

                if (requestLine != null && headerEnd > 0)
                {
                    // Request line and at least one header
                    var headers = fullRequest.Substring(requestLine.Length, headerEnd - requestLine.Length).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    // Header lines are the text between the request line and the blank line, split
                    // on CR and LF with empty pieces removed, so the CRLF after the request line
                    // is dropped.
                    var headerMap = new Dictionary<string, string>();
                    foreach (var header in headers)
                    {
                        var delPos = header.IndexOf(": ", StringComparison.Ordinal);
                        if (delPos > 0)
                        {
                            // Splits on the first ": " only, so values may contain colons; lines
                            // without it are skipped. Names are stored as sent and looked up
                            // case-sensitively, and a repeated header name makes Add throw, which
                            // ends ProcessRequest with that exception.
                            headerMap.Add(header.Substring(0, delPos), header.Substring(delPos + 2));
                        }
                    }

                    // parse the method
                    var arr = requestLine.Split(new [] {' '}, StringSplitOptions.RemoveEmptyEntries);
                    // Expects exactly method, target and version, e.g. "GET /css/main.css
                    // HTTP/1.1"; anything else logs an error and returns false.
                    if (arr.Length == 3)
                    {
                        var operation = arr[0].ToUpper();
                        var resource = arr[1];
                        IHttpResponseMessage resp = null;
                        bool shouldCache = false;
                        var cookie = "";
                        // TryGetValue leaves cookie null when the header is missing, which
                        // GetRequestLanguage handles.
                        headerMap.TryGetValue("Cookie", out cookie);
                        var requestLanguage = GetRequestLanguage(cookie) ?? "default";
                        // Cache location is model, language, then the resource's directory:
                        // "/css/main.css" with lang=fr under Windows path rules gives cachePath
                        // "<ModelName>\fr\css" and cacheFileName "main.css"; the root "/" adds no
                        // directory.
                        var cachePath = _device.ModelName + "\\" + requestLanguage +
                                        (resource == "/" ? "" : Path.GetDirectoryName(resource));
                        var cacheFileName = Path.GetFileName(resource);

                        if (operation == "GET")
                        {
                            // Only GETs of cacheable names that stay inside the cache folder touch
                            // the cache; shouldCache is kept so the fresh response can be stored
                            // at the end.
                            shouldCache = ShouldCache(resource) && StaysInCacheFolder(cachePath, cacheFileName);

                            if (shouldCache)
                            {
                                var localFolder = await _fileSystem.GetLocalStorageFolderAsync();

                                if (localFolder != null)
                                {
                                    // OpenIfExists creates the folder tree on first use and reuses
                                    // it afterwards.
                                    localFolder = await localFolder.CreateFolderAsync(cachePath,
                                        JStorageCreationCollisionOption.OpenIfExists);

                                    try
                                    {
                                        // A cache hit needs both files: the .hdr file holds the
                                        // saved status line and headers with the blank line, the
                                        // plain file holds the body. If either is missing
                                        // GetFileAsync throws, the catch logs it, and the request
                                        // goes on to the device.
                                        var headerFile = await localFolder.GetFileAsync(cacheFileName + ".hdr");
                                        var contentFile = await localFolder.GetFileAsync(cacheFileName);

                                        var output = socket.GetStream();
                                        using (
                                            var headerStream =
                                                await headerFile.OpenAsync(JStorageFileAccess.ReadWrite))
                                        using (
                                            var contentStream =
                                                await contentFile.OpenAsync(JStorageFileAccess.ReadWrite))
                                        {
                                            // Header bytes then body bytes are copied straight
                                            // onto the socket, replaying the stored reply without
                                            // contacting the device.
                                            var socketWriter = new StreamWriter(output);
                                            await StreamData(headerStream, socketWriter);
                                            await StreamData(contentStream, socketWriter);
                                        }

                                        return true;
                                    }
                                    catch (Exception e)
                                    {
                                        _logger.LogInfo(LogLevel.Error, "Exception: " + e.Message);
                                    }
                                }
                            }
                            try
                            {
                                // Provider settings and forwarded headers are applied on every
                                // request, since each request may carry different headers and the
                                // device's address may have changed.
                                InitializeHttpProvider(headerMap);
                                resp = await _httpProvider.GetAsync(resource);

                                //If 403 error because lost unlock state: unlock and try again
                                if (resp != null && resp.LastError != null &&
                                    resp.LastError.HResult == AccessDeniedHResult)
                                {
                                    resp.Dispose();
                                    // The retry runs once on the UI thread and its response
                                    // replaces resp through the closure; that second response is
                                    // not checked again.
                                    await AsyncUiContext.Default.ExecuteOnUiThread(async () =>
                                    {
                                        resp = await _httpProvider.GetAsync(resource);
                                    });
                                }
                            }
                            catch (Exception e)
                            {
                                _logger.LogInfo(LogLevel.Error, "Exception during GetAsync: " + e.Message);
                                // Any failure leaves resp null, which is logged below and answered
                                // with nothing.
                                resp?.Dispose();
                                resp = null;
                            }
                        }
                        else
                        {
                            InitializeHttpProvider(headerMap);
                            // The body starts after the four-character blank line; whatever
                            // arrived with the headers is its first part.
                            var reqContent = fullRequest.Substring(headerEnd + 4);

                            if (headerMap.ContainsKey("Content-Length"))
                            {
                                var len = Convert.ToUInt32(headerMap["Content-Length"]);
                                // Keeps reading until the UTF-8 byte count of the body reaches
                                // Content-Length or a read returns nothing: with Content-Length
                                // 8000 and 3000 bytes present, more reads are appended until at
                                // least 8000. A non-numeric length makes Convert.ToUInt32 throw
                                // out of ProcessRequest.
                                while (Encoding.UTF8.GetByteCount(reqContent) < len)
                                {
                                    var nextChunk = await RequestFunc(socket);
                                    _logger.LogInfo(LogLevel.All, "Received request body chunk of " + nextChunk.Length + " characters");
                                    if (nextChunk.Length == 0)
                                    {
                                        break;
                                    }
                                    reqContent += nextChunk;
                                }
                            }

                            var contentType = headerMap.ContainsKey("Content-Type")
                                ? headerMap["Content-Type"]
                                : null;

                            // Methods other than GET, PUT and POST leave resp null and are
                            // answered with nothing.
                            switch (operation)
                            {
                                case "PUT":
                                     resp = await PerformPut(resource, reqContent, contentType);
                                    break;

                                case "POST":
                                    resp = await PerformPost(resource, reqContent, contentType);
                                    break;
                            }
                        }

                        if (resp == null)
                        {
                            _logger.LogInfo(LogLevel.Error, "Unexpected null values for resp variable: Cannot compose reply message.");
                            // The using block closes the connection without any reply, yet the
                            // method still reports a normal exit.
                            return normalExitProcessRequest;
                        }

                        using (resp)
                        {
                            // A response without content also gets no reply.
                            if (resp.Content != null)
                            {
                                // pass the header back
                                try
                                {
                                    var reply = "HTTP/1.1 " + resp.StatusCode + " " + resp.ReasonPhrase + "\r\n";
                                    var respByte = await resp.Content.ReadAsByteArrayAsync();
                                    bool shouldDecompress = false;
                                    // Each byte becomes one char of the same value, so
                                    // ResponseString reflects the body bytes as received, before
                                    // rewriting or decompression.
                                    var bodystring = new String(respByte.Select(Convert.ToChar).ToArray());
                                    if (resource.EndsWith(".js",StringComparison.OrdinalIgnoreCase))
                                    {
                                        // With neither a network address nor a USB address, the
                                        // script is passed through unchanged.
                                        if (_device.IsNetworkConnected && !string.IsNullOrEmpty(_device.IpAddress))
                                        {
                                            // The bootstrap.js has WindowOpen('/) in the code. In safari it fails to open page
                                            // Replacing with absolute address fixes the issue
                                            respByte = ReplaceBytes(respByte, "WindowOpen('", "WindowOpen('http://" + _device.IpAddress + "/");
                                        }
                                        else
                                        {
                                            if (!string.IsNullOrEmpty(_device.Discovery.Usb.Address))
                                            {
                                                respByte = ReplaceBytes(respByte, "WindowOpen('", "WindowOpen('http://" + _device.Discovery.Usb.Address + "/");
                                            }
                                        }
                                    }
                                    ResponseString = bodystring;
                                    // Content headers: Content-Length, Last-Modified and Expires
                                    // are dropped, and a gzip Content-Encoding is dropped and
                                    // marks the body for decompression; every other header is
                                    // copied as "Key: Value".
                                    foreach (var item in resp.Content.Headers)
                                    {
                                        switch (item.Key)
                                        {
                                            case "Content-Length":
                                                continue;
                                            case "Last-Modified":
                                                continue;
                                            case "Expires":
                                                continue;
                                            case "Content-Encoding":
                                                if (item.Value.Contains("gzip"))
                                                {
                                                    shouldDecompress = true;
                                                    continue;
                                                }
                                                break;
                                        }
                                        reply += (item.Key + ": " + item.Value + "\r\n");
                                    }
                                    // Response headers: Transfer-Encoding, Cache-Control,
                                    // Connection, ETag and Content-Length are dropped, and
                                    // Content-Encoding is never copied; when it contains gzip it
                                    // marks the body for decompression.
                                    foreach (var item in resp.Headers)
                                    {
                                        switch (item.Key)
                                        {
                                            case "Transfer-Encoding":
                                            case "Cache-Control":
                                            case "Connection":
                                            case "ETag":
                                            case "Content-Length":
                                                continue;
                                            case "Content-Encoding":
                                                if (!item.Value.Contains("gzip"))
                                                {
                                                    continue;
                                                }
                                                shouldDecompress = true;
                                                continue;
                                            default:break;
                                        }
                                        reply += (item.Key + ": " + item.Value + "\r\n");
                                    }

                                    // Runs after both header loops because either collection can
                                    // mark it, so the Content-Length written next matches the
                                    // bytes actually sent.
                                    if (shouldDecompress) // Get rid of gzip compression
                                    {
                                        respByte = GzipDecompress(respByte);
                                    }

                                    // content length is not set in HttpHelper so set it to proper length here
                                    if (respByte != null && respByte.Length > 0)
                                    {
                                        reply += "Content-Length: " + respByte.Length + "\r\n";
                                    }
                                    // Browser caching is turned off and keep-alive is announced,
                                    // although the connection is closed when ProcessRequest
                                    // returns.
                                    reply += ("Cache-Control: no-cache\r\n");
                                    reply += ("Connection: Keep-Alive\r\n");
                                    reply += "\r\n";

                                    _logger.LogInfo(LogLevel.All, reply);

                                    // The encoded header is reused for the cache's .hdr file, so a
                                    // later cache hit replays exactly these bytes.
                                    var replybytes = Encoding.UTF8.GetBytes(reply);
                                    var output = socket.GetStream();
                                    await output.WriteAsync(replybytes, 0, replybytes.Length);
                                    // An empty body writes zero bytes, and the header then carries
                                    // no Content-Length.
                                    await output.WriteAsync(respByte, 0, respByte.Length);
                                    await output.FlushAsync();

                                    // Stored only after the reply is sent, so a failure while
                                    // caching is logged by the outer catch but the client already
                                    // has its answer.
                                    if (shouldCache)
                                    {
                                        var localFolder = await _fileSystem.GetLocalStorageFolderAsync();

                                        if (localFolder != null)
                                        {
                                            localFolder = await localFolder.CreateFolderAsync(cachePath,
                                                JStorageCreationCollisionOption.OpenIfExists);

                                            // The variable named contentFile is the .hdr file and
                                            // receives the header bytes, while headerFile is the
                                            // body file; ReplaceExisting overwrites any earlier
                                            // copy of both.
                                            var contentFile =
                                                await
                                                    localFolder.CreateFileAsync(cacheFileName + ".hdr",
                                                        JStorageCreationCollisionOption.ReplaceExisting);
                                            var headerFile =
                                                await
                                                    localFolder.CreateFileAsync(cacheFileName,
                                                        JStorageCreationCollisionOption.ReplaceExisting);

                                            if (contentFile != null && headerFile != null)
                                            {
                                                using (var headerStream =
                                                    await contentFile.OpenAsync(JStorageFileAccess.ReadWrite))
                                                {
                                                    await headerStream.WriteAsync(replybytes, 0, replybytes.Length);
                                                    headerStream.Flush();
                                                }
                                                using (var contentStream = await headerFile.OpenAsync(JStorageFileAccess.ReadWrite))
                                                {
                                                    await contentStream.WriteAsync(respByte, 0, respByte.Length);
                                                    contentStream.Flush();
                                                }
                                            }
                                        }
                                    }
                                    // Success and exceptions alike return true; false only marks
                                    // requests that could not be parsed.
                                    return normalExitProcessRequest;
                                }
                                catch (Exception e)
                                {
                                    _logger.LogException("EwsProxyServer.ProcessRequest", e);
                                    return normalExitProcessRequest;
                                }
                            }
                        }
                        return normalExitProcessRequest;
                    }
                    else
                    {
                        _logger.LogInfo(LogLevel.Error, "Error parsing request");
                        normalExitProcessRequest = false;
                    }
                }
                else
                {
                    _logger.LogInfo(LogLevel.Error, "Error parsing request");
                    // At least seven characters are required before index 5 is read.
                    if (fullRequest.Length > 6)
                    {
                        // This is the message that handshakes in SSL.  Check for message
                        // and throw flag if found. Main app watches for event to know if proxy should stop
                        if (fullRequest[0] == (char)22 && fullRequest[5] == (char)1)
                        {
                            // Handle https request
                            var handler = ReceivedHttpsRequest;
                            // Copying the delegate to a local first keeps an unsubscribe on
                            // another thread from causing a null call between check and invoke.
                            handler?.Invoke(this, EventArgs.Empty);
                        }
                    }
                    normalExitProcessRequest = false;
                }
            }
            return normalExitProcessRequest;
        }
        /// <summary>
        /// Gzip decompress of the byte array
        /// </summary>
        /// <param name="respByte"></param>
        /// <returns></returns>
        private byte[] GzipDecompress(byte[] respByte)
        {
            try
            {
                // Returns the decompressed bytes; on any failure the exception is logged and the
                // input is returned, so a body that is not valid gzip is sent as received.
                using (MemoryStream stream = new MemoryStream(respByte))

                using (var decompress = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Decompress, true))

                using (MemoryStream unzippedStream = new MemoryStream()) // Decompressed contents of the file
                {
                    decompress.CopyTo(unzippedStream);

                    return unzippedStream.ToArray();
                }
            }
            catch (Exception e)
            {
               _logger.LogException("Exception in Gzip decompression",e);
            }
            return respByte;
        }
        /// <summary>
        /// Initialize our internal HttpProvider with our device settings and the settings provdided with the web client
        /// </summary>
        /// <param name="headerMap"></param>
        private void InitializeHttpProvider(Dictionary<string, string> headerMap)
        {
            // DeviceInfo is rebuilt from _device on each call, so address changes take effect on
            // the next request.
            var device = new DeviceInfo
            {
                IpAddress = _device.IpAddress,
                HostName = _device.HostName,
                WinUsbDeviceInstancePath = _device.WinUsbDeviceInstancePath
            };

            _httpProvider.InitializeProtocolCapability(device);
            // Every forwarded request goes to port 80 with a 30-second timeout and no Expect:
            // 100-continue.
            _httpProvider.Port = 80;
            _httpProvider.Timeout = new TimeSpan(0, 0, 30);
            _httpProvider.ExpectContinueHeader = false;
            foreach (var item in headerMap)
            {
                try
                {
                    var key = item.Key.ToLower();
                    // Client headers are forwarded except If-Modified-Since, If-None-Match,
                    // Content-Length and x-auth-quiet-fail, compared case-insensitively; a header
                    // the provider refuses is logged and skipped.
                    if ((key.Equals("if-modified-since") || key.Equals("if-none-match") || key.Equals("content-length") || key.Equals("x-auth-quiet-fail")) == false)
                    {
                        _httpProvider.AddDefaultRequestHeader(item.Key, item.Value);
                    }
                }
                catch (Exception e)
                {
                    _logger?.LogException("", e);
                }
            }
            // Host is always given as localhost with the proxy port, e.g. "localhost:15698".
            _httpProvider.AddDefaultRequestHeader("Host",
                string.Format("localhost:{0}", PROXYPORT));
        }
        private string ParseToEol(string source, int pos)
        {
            if (source.Length > 0)
            {
                // Returns the text before the first CRLF, e.g. "GET / HTTP/1.1" from "GET /
                // HTTP/1.1\r\nHost: x"; an empty source, no CRLF, or a CRLF at index 0 gives null.
                int idx = source.IndexOf("\r\n", StringComparison.Ordinal);
                if (idx > 0)
                {
                    return source.Substring(pos, idx);
                }
            }
            return null;
        }
        /// <summary>
        /// perform an Http PUT request to the EWS server and return the result.
        /// </summary>
        /// <param name="resource">resource within the supplied ip's EWS server for the given request.</param>
        /// <param name="reqContent">request body; encoded based on the content type</param>
        /// <param name="contentType">type of the content in reqContent.</param>
        /// <param name="bRetryOnUiThread">true to retry once on device error</param>
        /// <returns>response object from HTTP request</returns>
        private async Task<IHttpResponseMessage> PerformPut(string resource, string reqContent, string contentType = null, bool bRetryOnUiThread = true)
        {
            IHttpResponseMessage resp = null;
            // The content object is disposed before any retry; the retry builds new content from
            // the same string.
            using (var httpContent = _httpProvider.CreateContent(reqContent))
            {
                if (contentType != null)
                {
                    httpContent.ContentTypeHeader = contentType;
                }
                try
                {
                    // Only cancellation is caught, leaving resp null; other exceptions propagate
                    // to ProcessRequest.
                    resp = await _httpProvider.PutAsync(resource, httpContent);
                }
                catch (OperationCanceledException e)
                {
                    _logger?.LogException("", e);
                }
            }
            // The recursive call passes false, so at most one retry happens, on the UI thread, and
            // its result replaces resp.
            if (bRetryOnUiThread)
            {
                if (resp?.LastError != null && resp.LastError.HResult == AccessDeniedHResult)
                {
                    await AsyncUiContext.Default.ExecuteOnUiThread(async () =>
                    {
                        resp = await PerformPut(resource, reqContent, contentType, false);
                    });
                }
            }
            return resp;
        }
        /// <summary>
        /// perform an Http POST request to the EWS server and return the result.
        /// </summary>
        /// <param name="resource">resource within the supplied ip's EWS server for the given request.</param>
        /// <param name="reqContent">request body; encoded based on the content type</param>
        /// <param name="contentType">type of the content in reqContent.</param>
        /// <param name="bRetryOnUiThread">true to retry once on device error</param>
        /// <returns>response object from HTTP request</returns>
        private async Task<IHttpResponseMessage> PerformPost(string resource, string reqContent, string contentType = null, bool bRetryOnUiThread = true)
        {
            IHttpResponseMessage resp = null;
            using (var httpContent = _httpProvider.CreateContent(reqContent))
            {
                if (contentType != null)
                {
                    httpContent.ContentTypeHeader = contentType;
                }
                try
                {
                    resp = await _httpProvider.PostAsync(resource, httpContent);
                }
                catch (OperationCanceledException e)
                {
                    _logger?.LogException("", e);
                }
            }
            if (resp != null)
            {
                // A 303 whose Location names a .xml file is followed with a GET and the body
                // offered through a save picker in Downloads; the browser then receives the GET's
                // response, not the 303.
                if (resp.StatusCode == 303 && resp.LocationHeader != null)
                {
                    var uri = resp.LocationHeader;
                    string otherResourceName = Path.GetFileName(uri.ToString());
                    // The extension test is case-sensitive, so ".XML" is not followed; other 303s
                    // are returned unchanged and never retried.
                    if (Path.GetExtension(otherResourceName) == ".xml")
                    {
                        try
                        {
                            resp = await _httpProvider.GetAsync(uri);
                            if (resp != null && resp.IsSuccessStatusCode && resp.Content != null)
                            {
                                var text = await resp.Content.ReadAsByteArrayAsync();
                                var picker = _fileSystem.CreateFilePicker(string.Empty);
                                var fmt = new List<string> { "txt" };
                                var newXmlFile = await picker.PickSave(otherResourceName, fmt, FilePickerLocation.Downloads);
                                // A null file from the picker means nothing is written; the
                                // response is still returned.
                                if (newXmlFile != null)
                                {
                                    var xmlFileStream = await newXmlFile.OpenAsync(JStorageFileAccess.ReadWrite);
                                    await xmlFileStream.WriteAsync(text, 0, text.Length);
                                    xmlFileStream.Flush();
                                }
                            }
                        }
                        catch (OperationCanceledException e)
                        {
                            _logger?.LogException("", e);
                        }
                    }
                }
                else if (bRetryOnUiThread)
                {
                    // Same single UI-thread retry as PerformPut, reached only for responses that
                    // were not a 303 with a Location.
                    if (resp.LastError != null && resp.LastError.HResult == AccessDeniedHResult)
                    {
                        await AsyncUiContext.Default.ExecuteOnUiThread(async () =>
                        {
                            resp = await PerformPost(resource, reqContent, contentType, false);
                        });
                    }
                }
            }
            return resp;
        }
    }
}
