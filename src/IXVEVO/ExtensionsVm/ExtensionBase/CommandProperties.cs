/*
 * Reads two optional settings from a command's property dictionary once, at construction, and
 * exposes them read-only: whether to use an external browser and the link URI.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.ExtensionsVm.ExtensionBase
{
    public class CommandProperties
    {
        private readonly Uri _linkUri;
        private readonly bool _useExternalBrowser;
        private const string URI = "Uri";
        private const string USE_EXTERNAL_BROWSER = "UseExternalBrowser";
        private const string TRUE = "true";

        public CommandProperties(IDictionary<string, string> properties)
        {
            string useExternalBrowserValue;
            properties.TryGetValue(USE_EXTERNAL_BROWSER, out useExternalBrowserValue);
            // Only the exact, case-sensitive value "true" enables this; "True", "1" or a missing
            // key leave it false.
            _useExternalBrowser = !string.IsNullOrEmpty(useExternalBrowserValue) && useExternalBrowserValue.Equals(TRUE);

            string uriValue;
            properties.TryGetValue(URI, out uriValue);
            // A missing or empty value gives a null LinkUri, and a relative or malformed string
            // makes new Uri throw UriFormatException.
            _linkUri = string.IsNullOrEmpty(uriValue) ? null : new Uri(uriValue);
        }

        public bool UseExternalBrowser
        {
            get { return _useExternalBrowser; }
        }

        public Uri LinkUri
        {
            get { return _linkUri; }
        }
    }
}
