// Stand-in for macOS Foundation: an immutable block of bytes.
using System;
using System.Text;

namespace Foundation
{
    public class NSData : NSObject
    {
        private readonly byte[] _bytes;

        private NSData(byte[] bytes)
        {
            _bytes = bytes;
        }

        /// <summary>
        /// The UTF-8 bytes of the string.
        /// </summary>
        public static explicit operator NSData(string str)
        {
            return str == null ? null : new NSData(Encoding.UTF8.GetBytes(str));
        }

        public byte[] ToArray()
        {
            return (byte[])_bytes.Clone();
        }
    }
}
