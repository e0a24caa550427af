// Stand-in for macOS Foundation: a URL. It keeps its string and splits out the host and path the way NSURL does;
// a string NSURL refuses (spaces, other characters illegal in a URL, a bad % escape) gives no URL.
using System;

namespace Foundation
{
    public class NSUrl : NSObject
    {
        private const string IllegalCharacters = " \"<>\\^`{|}";

        public NSUrl(string urlString)
        {
            if (urlString == null)
            {
                throw new ArgumentNullException(nameof(urlString));
            }
            if (!TryParse(urlString, out var host, out var path))
            {
                throw new ArgumentException($"Could not initialize an instance of the type 'Foundation.NSUrl': '{urlString}' is not a valid URL.", nameof(urlString));
            }
            AbsoluteString = urlString;
            Host = host;
            Path = path;
        }

        public string AbsoluteString { get; }

        /// <summary>The host, without brackets for an IPv6 address; null when the URL has no authority part.</summary>
        public string Host { get; }

        /// <summary>
        /// The path with its % escapes decoded and no trailing slash (except for "/" itself); null for a URL
        /// whose scheme is not followed by a hierarchical part (such as "mailto:").
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// The URL for the string, or null when it is not a valid URL.
        /// </summary>
        public static NSUrl FromString(string s)
        {
            if (s == null)
            {
                throw new ArgumentNullException(nameof(s));
            }
            return TryParse(s, out _, out _) ? new NSUrl(s) : null;
        }

        public override string ToString()
        {
            return AbsoluteString;
        }

        private static bool TryParse(string s, out string host, out string path)
        {
            host = null;
            path = null;

            if (!HasLegalCharacters(s))
            {
                return false;
            }

            var rest = s;
            var fragment = rest.IndexOf('#');
            if (fragment >= 0)
            {
                rest = rest.Substring(0, fragment);
            }
            var query = rest.IndexOf('?');
            if (query >= 0)
            {
                rest = rest.Substring(0, query);
            }

            var hasScheme = false;
            var colon = rest.IndexOf(':');
            if (colon > 0 && IsScheme(rest.Substring(0, colon)))
            {
                hasScheme = true;
                rest = rest.Substring(colon + 1);
            }

            if (rest.StartsWith("//", StringComparison.Ordinal))
            {
                var authorityEnd = rest.IndexOf('/', 2);
                var authority = authorityEnd < 0 ? rest.Substring(2) : rest.Substring(2, authorityEnd - 2);
                rest = authorityEnd < 0 ? string.Empty : rest.Substring(authorityEnd);
                if (!TryParseHost(authority, out host))
                {
                    return false;
                }
            }
            else if (hasScheme && !rest.StartsWith("/", StringComparison.Ordinal))
            {
                // not hierarchical: no host, no path
                return rest.IndexOf('[') < 0 && rest.IndexOf(']') < 0;
            }

            if (rest.IndexOf('[') >= 0 || rest.IndexOf(']') >= 0)
            {
                return false;
            }
            path = Uri.UnescapeDataString(rest);
            if (path.Length > 1 && path.EndsWith("/", StringComparison.Ordinal))
            {
                path = path.TrimEnd('/');
                if (path.Length == 0)
                {
                    path = "/";
                }
            }
            return true;
        }

        private static bool HasLegalCharacters(string s)
        {
            var hashes = 0;
            for (var i = 0; i < s.Length; i++)
            {
                var c = s[i];
                if (c < 0x21 || c > 0x7E || IllegalCharacters.IndexOf(c) >= 0)
                {
                    return false;
                }
                if (c == '#' && ++hashes > 1)
                {
                    return false;
                }
                if (c == '%' && (i + 2 >= s.Length || !Uri.IsHexDigit(s[i + 1]) || !Uri.IsHexDigit(s[i + 2])))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool IsScheme(string s)
        {
            if (!char.IsAsciiLetter(s[0]))
            {
                return false;
            }
            foreach (var c in s)
            {
                if (!char.IsAsciiLetterOrDigit(c) && c != '+' && c != '-' && c != '.')
                {
                    return false;
                }
            }
            return true;
        }

        private static bool TryParseHost(string authority, out string host)
        {
            var at = authority.LastIndexOf('@');
            var hostAndPort = at < 0 ? authority : authority.Substring(at + 1);
            if (hostAndPort.StartsWith("[", StringComparison.Ordinal))
            {
                var close = hostAndPort.IndexOf(']');
                host = close < 0 ? null : hostAndPort.Substring(1, close - 1);
                return close > 0 && hostAndPort.IndexOf('[', 1) < 0 && hostAndPort.IndexOf(']', close + 1) < 0;
            }
            if (hostAndPort.IndexOf('[') >= 0 || hostAndPort.IndexOf(']') >= 0)
            {
                host = null;
                return false;
            }
            var portColon = hostAndPort.IndexOf(':');
            host = Uri.UnescapeDataString(portColon < 0 ? hostAndPort : hostAndPort.Substring(0, portColon));
            return true;
        }

        /// <summary>
        /// The file URL of the path.
        /// </summary>
        public NSUrl(string path, bool isDir)
            : this(new Uri(System.IO.Path.GetFullPath(path)).AbsoluteUri)
        {
        }

        public static NSUrl CreateFileUrl(string path, bool isDir, NSUrl relativeToUrl)
        {
            return new NSUrl(relativeToUrl == null ? path : System.IO.Path.Combine(relativeToUrl.Path, path), isDir);
        }
    

        /// <summary>
        /// The file URL of the path.
        /// </summary>
        public static NSUrl FromFilename(string path)
        {
            return new NSUrl(path, false);
        }

        /// <summary>
        /// For a file URL, its path.
        /// </summary>
        public string RelativePath => Path;
}
}
