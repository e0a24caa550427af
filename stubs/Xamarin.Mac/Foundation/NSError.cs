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

        /// <summary>
        /// As NSError keeps them, the texts come from the user info under NSLocalizedDescription and
        /// NSLocalizedFailureReason.
        /// </summary>
        public NSError(NSString domain, nint code, NSDictionary userInfo)
            : this(domain, code)
        {
            UserInfo = userInfo;
        }

        public NSDictionary UserInfo { get; }

        public string LocalizedDescription => UserInfo?["NSLocalizedDescription"]?.ToString() ?? $"The operation couldn’t be completed. ({Domain} error {Code}.)";

        public string LocalizedFailureReason => UserInfo?["NSLocalizedFailureReason"]?.ToString();
    }
}
