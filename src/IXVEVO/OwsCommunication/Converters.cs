using System;
using System.Text;

namespace IXVEVO.OwsCommunication
{
    /// <summary>
    /// The encodings of what a session sends.
    /// </summary>
    public static class Converters
    {
        /// <summary>
        /// The UTF-8 bytes of the text, in Base64.
        /// </summary>
        public static string ToBase64String(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }
    }
}
