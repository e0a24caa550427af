// Stand-in for the vendor's fax service client (HP.SoftFax): the service's answer with its headers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HP.SoftFax
{
    public class SwaggerResponse<T> : IXVEVO.Jarvis.Http.SwaggerResponse<T>
    {
        public SwaggerResponse(int statusCode, IEnumerable<KeyValuePair<string, string>> headers, T result)
            : base(statusCode, result)
        {
            Headers = headers.ToList();
        }

        public List<KeyValuePair<string, string>> Headers { get; }

        /// <summary>
        /// The header's value, its name matched in any case; null where the answer has no such header.
        /// </summary>
        public string FindKeyFromHeaderIgnoreCase(string key)
        {
            return Headers.FirstOrDefault(h => string.Equals(h.Key, key, StringComparison.OrdinalIgnoreCase)).Value;
        }
    }
}
