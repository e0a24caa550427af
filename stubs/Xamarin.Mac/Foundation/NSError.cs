// Stand-in for macOS Foundation: an error, its domain and code.
using System;

namespace Foundation
{
    public class NSError : NSObject
    {
        public NSError(NSString domain, nint code)
        {
            Domain = domain;
            Code = code;
        }

        public string Domain { get; }

        public nint Code { get; }

        public override string ToString()
        {
            return $"Error Domain={Domain} Code={Code}";
        }
    }
}
