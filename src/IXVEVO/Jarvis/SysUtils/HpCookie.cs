/*
 * A cookie's name, value, domain, path and optional expiry.
 */
using System;

namespace IXVEVO.Jarvis.SysUtils
{
    public class HpCookie
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public string Domain { get; set; }

        public string Path { get; set; }

        public DateTimeOffset? Expiry { get; set; }

        public override string ToString()
        {
            // When Expiry is unset, nothing is printed after "Expires=".
            return $"{Name}={Value}; Domain={Domain}; Path={Path}; Expires={Expiry}";
        }
    }
}
