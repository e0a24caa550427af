using Foundation;

namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// What every platform's SystemInfo shares.
    /// </summary>
    public class SystemInfo_Base
    {
        /// <summary>
        /// The two-letter code of the user's language, e.g. "en".
        /// </summary>
        public string GetCurrentLanguage()
        {
            return NSLocale.CurrentLocale.LanguageCode;
        }
    }
}
