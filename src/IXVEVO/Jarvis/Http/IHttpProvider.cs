using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.Jarvis.Http
{
    /// <summary>
    /// HTTP to a server: a relative resource goes to the address the provider was set up for, an
    /// absolute one as it is.
    /// </summary>
    public interface IHttpProvider
    {
        ILogHelper Logger { get; set; }

        TimeSpan Timeout { get; set; }

        /// <summary>
        /// The port of the address relative resources go to.
        /// </summary>
        int Port { get; set; }

        bool ExpectContinueHeader { get; set; }

        /// <summary>
        /// Whether the provider accepts a printer's own certificate.
        /// </summary>
        bool IsSecure { get; set; }

        /// <summary>
        /// Sets the server the relative resources go to, from the scheme, host and port of the
        /// address; allowRedirect sets IsSecure (the provider accepts a printer's own certificate).
        /// </summary>
        void InitializeProtocolCapability(Uri uri, bool allowRedirect);

        /// <summary>
        /// As for the address the string gives; IsInitialized stays false for one that is no address.
        /// </summary>
        void InitializeProtocolCapability(string url, bool allowRedirect);

        /// <summary>
        /// Sets the server the relative resources go to: the printer at its address over HTTP.
        /// </summary>
        void InitializeProtocolCapability(DeviceInfo device);

        /// <summary>
        /// Whether the server the relative resources go to is set.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// The products of the User-Agent header sent with every request.
        /// </summary>
        List<string> UserAgentHeader { get; set; }

        void AddDefaultRequestHeader(string name, string value);

        /// <summary>
        /// The headers sent with every request, by name.
        /// </summary>
        IDictionary<string, string> DefaultRequestHeaders { get; }

        /// <summary>
        /// The scheme and credentials of the Authorization header sent with every request; none
        /// while the scheme is empty.
        /// </summary>
        KeyValuePair<string, string> AuthorizationHeader { get; set; }

        IHttpContent CreateContent(string content);

        IHttpContent CreateContent(byte[] content);

        Task<IHttpResponseMessage> GetAsync(string resource);

        Task<IHttpResponseMessage> GetAsync(Uri uri, CancellationToken cancellationToken = default(CancellationToken), TimeSpan timeout = default(TimeSpan));

        Task<IHttpResponseMessage> PostAsync(string resource, IHttpContent content, CancellationToken cancellationToken = default(CancellationToken), TimeSpan timeout = default(TimeSpan));

        Task<IHttpResponseMessage> PostAsync(Uri uri, IHttpContent content, CancellationToken cancellationToken = default(CancellationToken), TimeSpan timeout = default(TimeSpan));

        Task<IHttpResponseMessage> PutAsync(string resource, IHttpContent content, CancellationToken cancellationToken = default(CancellationToken), TimeSpan timeout = default(TimeSpan));

        /// <summary>
        /// The parameters of the address's query by name, their values unescaped.
        /// </summary>
        Dictionary<string, string> ParseUriQuery(Uri uri);
    }
}
