// Stand-in for macOS Foundation: an immutable string object wrapping a .NET string; two NSStrings are equal when
// their texts are. Its handle finds it again while it lives.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Foundation
{
    public class NSString : NSObject
    {
        // Characters that are not legal in a URL (RFC 2396) besides controls, space and non-ASCII; these are
        // what percent-escaping replaces.
        private const string IllegalUrlCharacters = "\"#%<>[\\]^`{|}";

        private readonly string _value;

        public NSString(string str)
        {
            if (str == null)
            {
                throw new ArgumentNullException(nameof(str));
            }
            _value = str;
            Handle = GCHandle.ToIntPtr(GCHandle.Alloc(this, GCHandleType.Weak));
        }

        ~NSString()
        {
            Dispose(false);
        }

        /// <summary>
        /// The text of the string that has the handle.
        /// </summary>
        public static string FromHandle(IntPtr handle)
        {
            return handle == IntPtr.Zero ? null : (GCHandle.FromIntPtr(handle).Target as NSString)?._value;
        }

        public static implicit operator string(NSString str)
        {
            return str?._value;
        }

        public static explicit operator NSString(string str)
        {
            return str == null ? null : new NSString(str);
        }

        /// <summary>
        /// Replaces every character that is not legal in a URL by %XX escapes of its bytes in the encoding.
        /// </summary>
        public NSString CreateStringByAddingPercentEscapes(NSStringEncoding encoding)
        {
            var builder = new StringBuilder();
            foreach (var b in GetEncoding(encoding).GetBytes(_value))
            {
                if (b <= 0x20 || b >= 0x7F || IllegalUrlCharacters.IndexOf((char)b) >= 0)
                {
                    builder.Append('%').Append(b.ToString("X2"));
                }
                else
                {
                    builder.Append((char)b);
                }
            }
            return new NSString(builder.ToString());
        }

        public override bool Equals(object obj)
        {
            return obj is NSString other && other._value == _value;
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return _value;
        }

        protected override void Dispose(bool disposing)
        {
            if (Handle != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(Handle).Free();
                Handle = IntPtr.Zero;
            }
            base.Dispose(disposing);
        }

        private static Encoding GetEncoding(NSStringEncoding encoding)
        {
            switch (encoding)
            {
                case NSStringEncoding.UTF8:
                    return new UTF8Encoding(false);
                default:
                    throw new ArgumentOutOfRangeException(nameof(encoding));
            }
        }
    

        /// <summary>
        /// The extension of the path the string holds, without the dot.
        /// </summary>
        public NSString PathExtension => new NSString(System.IO.Path.GetExtension(ToString()).TrimStart('.'));
}
}
