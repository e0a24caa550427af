// Stand-in for macOS CoreWlan: a Wi-Fi channel, its number and band.
using System;
using Foundation;

namespace CoreWlan
{
    public class CWChannel : NSObject
    {
        internal CWChannel(nint channelNumber, CWChannelBand channelBand)
        {
            ChannelNumber = channelNumber;
            ChannelBand = channelBand;
        }

        public nint ChannelNumber { get; }

        public CWChannelBand ChannelBand { get; }
    }
}
