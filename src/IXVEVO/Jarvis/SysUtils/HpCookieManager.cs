/*
 * Reads, deletes and writes cookies in the process-wide shared NSHttpCookieStorage, which is set
 * to accept every cookie when the manager is built. GetCookies and ClearAllCookies act on the
 * cookies for a URL, or on every stored cookie when the URI is null or empty. UpdateCookie looks
 * up a same-named cookie for the URL to borrow its domain and path. It then builds a new
 * NSHttpCookie from a property dictionary and stores it. Cookies are converted field by field
 * between NSHttpCookie and HpCookie.
 */
using Foundation;
using IXVEVO.Jarvis.Logger;
using System;
using System.Collections.Generic;

namespace IXVEVO.Jarvis.SysUtils
{
    public class HpCookieManager : IHpCookieManager
    {
        private readonly ILogHelper _logger;

        private NSHttpCookieStorage _cookieStorage;

        public HpCookieManager(ILogHelper logger)
        {
            _logger = logger;
            _cookieStorage = NSHttpCookieStorage.SharedStorage;
            // The policy is set on shared storage, so it applies to every user of that storage in
            // the process, not just this manager.
            _cookieStorage.AcceptPolicy = NSHttpCookieAcceptPolicy.Always;
        }

        public List<HpCookie> GetCookies(string webUri)
        {
            // Null, not an empty list, is returned when no cookies match.
            List<HpCookie> cookies = null;

            NSHttpCookie[] hpCookies;
            if (!String.IsNullOrEmpty(webUri))
            {
                hpCookies = _cookieStorage.CookiesForUrl(NSUrl.FromString(webUri));
            }
            else
            {
                hpCookies = _cookieStorage.Cookies;
            }

            if ((hpCookies != null) && (hpCookies.Length > 0))
            {
                cookies = new List<HpCookie>();

                foreach (NSHttpCookie nsHttpCookie in hpCookies)
                {
                    HpCookie cookie = new HpCookie();

                    cookie.Name = nsHttpCookie.Name;
                    cookie.Value = nsHttpCookie.Value;
                    cookie.Domain = nsHttpCookie.Domain;

                    if (nsHttpCookie.ExpiresDate != null)
                    {
                        // Cookies without an expiry date are session cookies here, and their
                        // Expiry stays unset.
                        cookie.Expiry = new DateTimeOffset((DateTime)nsHttpCookie.ExpiresDate);
                    }

                    cookie.Path = nsHttpCookie.Path;

                    cookies.Add(cookie);

                    // The logged text comes from the cookie's ToString, which may include its
                    // value.
                    _logger?.LogInfo(message: cookie.ToString());
                }
            }

            return cookies;
        }

        public bool ClearAllCookies(string webUri)
        {
            NSHttpCookie[] cookies;
            if (!String.IsNullOrEmpty(webUri))
            {
                cookies = _cookieStorage.CookiesForUrl(NSUrl.FromString(webUri));
            }
            else
            {
                cookies = _cookieStorage.Cookies;
            }

            if ((cookies != null) && (cookies.Length > 0))
            {
                foreach (var cookie in cookies)
                {
                    _cookieStorage.DeleteCookie(cookie);
                }
            }

            // The result is true whether or not anything was deleted.
            return true;
        }

        public bool UpdateCookie(string webUri, HpCookie hpCookie)
        {
            bool success = true;
            // Only cookies for this URL are searched. Unlike the other methods, there is no
            // fallback to all cookies for an empty URI.
            var domainCookies = _cookieStorage.CookiesForUrl(NSUrl.FromString(webUri));

            bool exists = false;

            if ((domainCookies !=null) && domainCookies.Length > 0)
            {
                foreach (var nsHttpCookie in domainCookies)
                {
                    // The first name match wins, and the caller's hpCookie object is changed in
                    // place to carry that cookie's domain and path.
                    if (nsHttpCookie.Name == hpCookie.Name)
                    {
                        exists = true;
                        hpCookie.Domain = nsHttpCookie.Domain;
                        hpCookie.Path = nsHttpCookie.Path;

                        break;
                    }
                }
            }

            var keys = new string[] { NSHttpCookie.KeyName, NSHttpCookie.KeyValue, NSHttpCookie.KeyPath, NSHttpCookie.KeyDomain, NSHttpCookie.KeyExpires };
            // A null value is replaced by the current time as text. A null expiry becomes one day
            // from now, so a call at 10:00 local gives a cookie expiring at 10:00 the next day.
            var values = new object[] { hpCookie.Name,
                                        (hpCookie.Value != null ? hpCookie.Value : DateTime.Now.ToString()),
                                        hpCookie.Path, hpCookie.Domain,
                                        (hpCookie.Expiry != null ? (NSDate)(hpCookie.Expiry.Value).UtcDateTime : (NSDate)DateTime.SpecifyKind((DateTime.Now + TimeSpan.FromDays(1)), DateTimeKind.Local)) };

            var cookieProperties = NSDictionary.FromObjectsAndKeys(values, keys);
            NSHttpCookie cookie = new NSHttpCookie(cookieProperties);
            _cookieStorage.SetCookie(cookie);

            // success is never set false, so the log always says "succeeded". "Updating" means a
            // same-named cookie was found for the URL.
            _logger?.LogInfo(message: ((exists ? "Updating" : "Setting") + " cookie :" + hpCookie.Name + " " + hpCookie.Value + " " + (success ? "succeeded" : "failed")));
            return success;
        }
    }
}
