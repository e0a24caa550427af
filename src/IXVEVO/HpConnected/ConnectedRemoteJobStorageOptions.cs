using System;

namespace IXVEVO.HpConnected
{
    /// <summary>
    ///     Defined what filters are in place when connection the the Device action
    ///     Manager event
    /// </summary>
    public sealed class ConnectedRemoteJobStorageOptions
    {
        /// <summary>
        ///     Establish whether or not to send updates. During initialization it should
        ///     almost be considered illegal to expect updates. Therefore if the caller
        ///     specifies InitWithAllActivities, this flag should almost always be
        ///     specified. This design work across all like structures, i.e. ticket
        ///     and jobs
        /// </summary>
        public const UInt32 fSuppressUpdates = 0x01;

        /// <summary>
        ///     Should the initial call return all activities, as oppposed to just the
        ///     Active ones
        /// </summary>
        public const UInt32 fInitWithAllActivities = 0x02;

        /// <summary>
        ///    flag to tell deviceapp to combine JobStatusID string with JobStatusMessage if required
        /// </summary>
        public const UInt32 fShowStatusID = 0x04;
    }
}
