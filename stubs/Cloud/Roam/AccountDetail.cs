// Stand-in for the vendor's account service client (IXVEVO.Roam): a user's account: whether its printers may keep a
// persistent connection to the cloud, and when it last changed.
using System;

namespace IXVEVO.Roam
{
    public class AccountDetail
    {
        public bool? AllowPersistentConnectionProfile { get; set; }

        public DateTimeOffset? LastUpdatedTime { get; set; }
    }
}
