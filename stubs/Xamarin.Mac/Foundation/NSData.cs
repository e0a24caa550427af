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

        public static NSData FromArray(byte[] buffer)
        {
            return new NSData((byte[])buffer.Clone());
        }

        /// <summary>
        /// The bytes from the stream's position to its end.
        /// </summary>
        public static NSData FromStream(System.IO.Stream stream)
        {
            using (var copy = new System.IO.MemoryStream())
            {
                stream.CopyTo(copy);
                return new NSData(copy.ToArray());
            }
        }
    }
}
