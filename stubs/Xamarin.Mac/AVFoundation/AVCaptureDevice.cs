// Stand-in for macOS AVFoundation: the capture devices (cameras, microphones). This machine has none, so Devices
// is empty.
using System;
using Foundation;

namespace AVFoundation
{
    public class AVCaptureDevice : NSObject
    {
        private readonly AVMediaTypes[] _mediaTypes;

        private AVCaptureDevice(AVMediaTypes[] mediaTypes, bool connected)
        {
            _mediaTypes = mediaTypes;
            Connected = connected;
        }

        public static AVCaptureDevice[] Devices => Array.Empty<AVCaptureDevice>();

        public bool Connected { get; }

        public bool HasMediaType(AVMediaTypes mediaType)
        {
            return Array.IndexOf(_mediaTypes, mediaType) >= 0;
        }
    }
}
