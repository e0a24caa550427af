using System.Globalization;

namespace IXVEVO.SuppliesSubscription
{
    /// <summary>
    /// Helpers for the supplies subscription client
    /// </summary>
    public class SuppliesSubsciptionUtils
    {
        /// <summary>
        /// Gets the two letter language code of the current culture
        /// </summary>
        /// <returns>Two letter language code</returns>
        public static string GetAppLanguage()
        {
            // Returns a code such as "en" for en-US; cultures without a two-letter code return a
            // three-letter one.
            return CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        }
    }
}
