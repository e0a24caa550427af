// Stand-in for macOS Foundation: the process-wide cookie store, kept in memory. A cookie replaces the one with the
// same name, domain and path; expired cookies are dropped; a URL gets the cookies whose domain and path match it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
    public class NSHttpCookieStorage : NSObject
    {
        private static readonly NSHttpCookieStorage _sharedStorage = new NSHttpCookieStorage();

        private readonly object _lock = new object();
        private readonly List<NSHttpCookie> _cookies = new List<NSHttpCookie>();

        private NSHttpCookieStorage()
        {
        }

        public static NSHttpCookieStorage SharedStorage => _sharedStorage;

        /// <summary>
        /// Stored but never read: SetCookie keeps a cookie even when the policy is Never, where the
        /// real shared storage refuses it.
        /// </summary>
        public NSHttpCookieAcceptPolicy AcceptPolicy { get; set; }

        public NSHttpCookie[] Cookies
        {
            get
            {
                lock (_lock)
                {
                    RemoveExpired();
                    return _cookies.ToArray();
                }
            }
        }

        public NSHttpCookie[] CookiesForUrl(NSUrl url)
        {
            if (url?.Host == null)
            {
                return Array.Empty<NSHttpCookie>();
            }
            var path = string.IsNullOrEmpty(url.Path) ? "/" : url.Path;
            lock (_lock)
            {
                RemoveExpired();
                return _cookies.Where(c => DomainMatches(c.Domain, url.Host) && PathMatches(c.Path, path)).ToArray();
            }
        }

        public void SetCookie(NSHttpCookie cookie)
        {
            lock (_lock)
            {
                _cookies.RemoveAll(c => IsSameCookie(c, cookie));
                if (!IsExpired(cookie))
                {
                    _cookies.Add(cookie);
                }
            }
        }

        public void DeleteCookie(NSHttpCookie cookie)
        {
            lock (_lock)
            {
                _cookies.RemoveAll(c => IsSameCookie(c, cookie));
            }
        }

        private void RemoveExpired()
        {
            _cookies.RemoveAll(IsExpired);
        }

        private static bool IsExpired(NSHttpCookie cookie)
        {
            return cookie.ExpiresDate != null && (DateTime)cookie.ExpiresDate <= DateTime.UtcNow;
        }

        private static bool IsSameCookie(NSHttpCookie a, NSHttpCookie b)
        {
            return a.Name == b.Name && a.Path == b.Path && string.Equals(a.Domain, b.Domain, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A domain starting with a dot matches that domain and its subdomains; any other only that exact host.
        /// </summary>
        private static bool DomainMatches(string domain, string host)
        {
            if (domain.StartsWith(".", StringComparison.Ordinal))
            {
                return host.Equals(domain.Substring(1), StringComparison.OrdinalIgnoreCase)
                    || host.EndsWith(domain, StringComparison.OrdinalIgnoreCase);
            }
            return host.Equals(domain, StringComparison.OrdinalIgnoreCase);
        }

        private static bool PathMatches(string cookiePath, string path)
        {
            if (!path.StartsWith(cookiePath, StringComparison.Ordinal))
            {
                return false;
            }
            return path.Length == cookiePath.Length || cookiePath.EndsWith("/", StringComparison.Ordinal) || path[cookiePath.Length] == '/';
        }
    }
}
