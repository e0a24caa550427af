// Stand-in for macOS Foundation: an HTTP cookie, made from a dictionary of its properties (Name, Value and Domain
// required, Path "/" when absent, Expires an NSDate or absent for a session cookie).
using System;

namespace Foundation
{
    public class NSHttpCookie : NSObject
    {
        public NSHttpCookie(NSDictionary properties)
        {
            Name = properties[KeyName]?.ToString();
            Value = properties[KeyValue]?.ToString();
            Domain = properties[KeyDomain]?.ToString();
            Path = properties[KeyPath]?.ToString() ?? "/";
            ExpiresDate = properties[KeyExpires] as NSDate;
            if (string.IsNullOrEmpty(Name) || Value == null || string.IsNullOrEmpty(Domain))
            {
                throw new ArgumentException("Could not initialize an instance of the type 'Foundation.NSHttpCookie': the properties need a Name, a Value and a Domain.", nameof(properties));
            }
        }

        public static NSString KeyName { get; } = new NSString("Name");

        public static NSString KeyValue { get; } = new NSString("Value");

        public static NSString KeyPath { get; } = new NSString("Path");

        public static NSString KeyDomain { get; } = new NSString("Domain");

        public static NSString KeyExpires { get; } = new NSString("Expires");

        public string Name { get; }

        public string Value { get; }

        public string Domain { get; }

        public string Path { get; }

        public NSDate ExpiresDate { get; }

        public override string ToString()
        {
            return $"<NSHTTPCookie {Name}={Value}; domain={Domain}; path={Path}>";
        }
    }
}
